/*
 * Connects the toolkit's generic client and server connection types to native Talipc
 * conversations. Each conversation is a ToolkitConv. Outgoing calls on TalipcConnection (a link
 * this process opens) and on TalipcClientConnection (a peer that connected to a registered server)
 * are traced through the protocol's tracer and then forwarded to that conv. Incoming native
 * callbacks on ToolkitConv are traced too, then sent as TalipcMessage objects to ServerConnection
 * or as EventArgs to ClientConnection. TalipcProtocol owns the single native Context, which its
 * Initialize creates lazily, and it builds connections and data servers on that Context.
 * TalipcDataServer makes one conv per peer initiate and keeps each client/conv pair until the peer
 * terminates or the server is disposed.
 */
using System.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;
using MitaTia.Api.Talipc.Native;
using MitaTia.Api.Perms;

namespace MitaTia.Api.Talipc
{
	/// <summary>
	/// One peer that initiated a conversation with a TalipcDataServer; its methods send replies to
	/// that peer over the ToolkitConv made in server_OnInitiate.
	/// </summary>
	public class TalipcClientConnection : ClientConnection
	{
		private ToolkitConv _conv;
		private TalipcProtocol _protocol;
		
		internal TalipcClientConnection(TalipcProtocol protocol, ToolkitConv conv, string peer, byte[] cookie) : 
			base(peer, cookie)
		{
			_protocol = protocol;
			_conv = conv;
		}
		
		public override bool Connected
		{
			get
			{
				return _conv.Connected;
			}
		}
		
		/// <summary>
		/// Sends a terminate only while the conv still counts as connected, then waits briefly for
		/// the peer's reply; it returns true whether or not anything was sent.
		/// </summary>
		public override bool Terminate()
		{
			_conv.MaybeSendTerminate();
			return true;
		}
		
		/// <summary>
		/// Sends each RawData as its own response Data frame. Every frame except the last is
		/// flagged paged, so for three items the flags are true, true, false. An empty array is
		/// rejected because there would be no final, unpaged frame.
		/// </summary>
		public override void _RequestRespond(string item, params RawData[] data)
		{
			if (data.Length == 0)
				throw new ArgumentException("must have at least one RawData to send");
			for (int i = 0; i < data.Length; i++)
			{
				bool paged = i < data.Length - 1;
				byte[] buffer = data[i].GetBinaryData();
				_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.RequestData, 
				                       TraceMessage.MessageDir.Outgoing, 
				                       null, null, null, item, null, null,
				                       buffer, paged);
				_conv.Data(true, paged, data[i].FormatString, buffer, item);
			}
		}
		
		/// <summary>
		/// A request NAK goes out as a generic OtherAck carrying the status; the format only
		/// appears in the trace.
		/// </summary>
		public override void _RequestNak(string item, DataFormat format, ushort status)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.OtherAck,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, item, format.ToString(), (int)status);
			_conv.OtherAck(item, status);
		}
		
		/// <summary>
		/// An advise acknowledgement uses the same OtherAck frame as the request NAK and the poke
		/// ack.
		/// </summary>
		public override void _AdviseAck(ushort status, string item, DataFormat format)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.OtherAck,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, item, format.ToString(), (int)status);
			_conv.OtherAck(item, status);
		}
		
		/// <summary>
		/// Advise data is sent with the response flag false and is never paged.
		/// </summary>
		public override void _AdviseData(RawData data, string item)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.AdviseData,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, item, null, null,
			                       data.GetBinaryData());
			
			_conv.Data(false, false, data.FormatString, data.GetBinaryData(), item);
		}
		
		public override void _ExecuteAck(string exe, ushort status)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.ExecuteAck,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, exe, null, (int)status);
			_conv.ExecAck(exe, status);
		}
		
		/// <summary>
		/// Returns the native Execute's success flag unchanged.
		/// </summary>
		public override bool _Execute(string command)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Execute,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, command);
			return _conv.Execute(command);
		}
		
		/// <summary>
		/// A poke acknowledgement is sent as a plain OtherAck with the status.
		/// </summary>
		public override void _PokeAck(string Item, DataFormat format, ushort status)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.OtherAck,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, Item, format.ToString(), (int)status);
			_conv.OtherAck(Item, status);
		}
	}
	
	/// <summary>
	/// An outbound conversation to machine/service/topic. The native connect happens in
	/// AttachQuery, not in the constructor.
	/// </summary>
	public class TalipcConnection : Connection
	{
		private ToolkitConv _conv;
		private Context _context;
		private TalipcProtocol _protocol;
		private QueryList _queries = new QueryList();
		internal string _machine;
		internal string _service;
		internal string _topic;
		/// <summary>
		/// Disposed and cleared together with this connection.
		/// </summary>
		private List<TalipcConnection> _subConnections =
			new List<TalipcConnection>();
		
		/// <summary>
		/// Passes null perms, so the PermBlocks value set by the base class stays in place.
		/// </summary>
		internal TalipcConnection(TalipcProtocol protocol,
		                        Context context, ToolkitConv conv,
		                        string machine, string service,
		                        string topic) : this(protocol, context, conv, machine, service, topic, null)
		{
		}

		internal TalipcConnection(TalipcProtocol protocol,
		                        Context context, ToolkitConv conv,
		                        string machine, string service,
		                        string topic, string perms)
		{
			// Both permission checks run before any field is set, so a denied caller never links
			// the conv back to this connection.
			if (!ToolkitPerms.IsPermed("TALIPC"))
				throw new ToolkitPermsException("TalipcProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/TALIPC=YES REQUIRED");
			ToolkitPerms.ConfirmPermedForService(service);
			_protocol = protocol;
			_machine = machine;
			_service = service;
			_topic = topic;
			// An empty or null perms string keeps the existing PermBlocks.
			if (!string.IsNullOrEmpty(perms))
				PermBlocks = perms;
			_context = context;
			_conv = conv;
			// Links the conv back to this connection, so incoming TalipcMessage callbacks reach
			// this connection's Dispatch.
			_conv.ServerConnection = this;
		}
		
		/// <summary>
		/// Each attach adds the query and then calls ConnectClient again on the same conv. When the
		/// native initiate fails, the query has already been added and a TalipcException is thrown.
		/// </summary>
		internal override void AttachQuery(Query query)
		{
			_queries.Add(query);
			MessageAppEx.LogSev(Severity.Info, "Sending Talipc Init [Object/{0}]:  ConnectClient('{1}','{2}','{3}','{4}')",
			                    _conv.TrackerId,
			                    _machine, _service, _topic, PermBlocks);

			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Init,
			                       TraceMessage.MessageDir.Outgoing,
			                       _machine, _service, _topic);
			// If PermBlocks is empty, Context.MyInitiate puts in its own default block list.
			if (!_context.ConnectClient(_machine, _service, _topic, PermBlocks,
										(MitaTia.Api.Talipc.Native.Conversation)_conv))
				throw new TalipcException("Unable to connect");
		}
		
		internal override void DetachQuery(Query query)
		{
			_queries.Remove(query);
		}
		
		internal override bool DoesSendTerminate { get { return true; } }
		
		public override bool Connected { get { return _conv.Connected; } }
		public override string Machine { get { return _machine; } }
		public override string Service { get { return _service; } }
		public override string Topic { get { return _topic; } }
		internal override QueryList AttachedQueries { get { return _queries; } }
		
		internal override bool _SendExecute(string szItem)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Execute,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, szItem);
			return _conv.Execute(szItem);
		}
		
		/// <summary>
		/// ToolkitConv.Request takes the format before the item, the reverse of this method's
		/// parameter order.
		/// </summary>
		internal override bool _SendRequest(string szItem, string szFormat, bool usePaged = false)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Request,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, szItem, szFormat);
			return _conv.Request(szFormat, szItem, usePaged);
		}
		
		/// <summary>
		/// The status is narrowed from uint to ushort. In an unchecked context only the low 16 bits
		/// survive, so 65537 is sent as 1.
		/// </summary>
		internal override bool _SendExecuteAck(uint nStatus, string szItem)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.ExecuteAck,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, szItem, null, (int)nStatus);
			return _conv.ExecAck(szItem, (ushort)nStatus);
		}
		
		internal override bool _SendAdvise(string szItem, string szFormat)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Advise,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, szItem, szFormat);
			return _conv.Advise(false, true, szFormat, szItem);
		}
		
		internal override bool _SendUnadvise(string szItem, string szFormat)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Unadvise,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, szItem, szFormat);
			return _conv.Unadvise(szFormat, szItem);
		}
		
		/// <summary>
		/// Shares the terminate path with TalipcClientConnection; it always reports true.
		/// </summary>
		internal override bool _SendTerminate()
		{
			_conv.MaybeSendTerminate();
			return true;
		}
		
		internal override bool _SendPoke(string szItem, string szFormat, byte[] pData, int nLen)
		{
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Poke,
			                       TraceMessage.MessageDir.Outgoing,
			                       null, null, null, szItem, szFormat, null, pData);
			return _conv.Poke(szFormat, pData, szItem);
		}
		
		/// <summary>
		/// Sub-connections are disposed first, then the conv. Disposing the conv sends a terminate
		/// if it is still connected. Setting _conv to null means a second Dispose leaves the conv
		/// alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (TalipcConnection conn in _subConnections)
					conn.Dispose(disposing);
				_subConnections.Clear();
				if (_conv != null)
				{
					_conv.Dispose();
					_conv = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Intentionally does nothing for this protocol.
		/// </summary>
		internal override void SetUserToken(string glx2)
		{
		}
	}

	/// <summary>
	/// Listens on a registered service/topic and turns each peer initiate into a
	/// TalipcClientConnection that callers receive through DispatchClient.
	/// </summary>
	public class TalipcDataServer : DataServer, IDisposable
	{
		private Native.Server _server;
		private Native.Context _context;
		private TalipcProtocol _protocol;
		private bool _disposed;
		/// <summary>
		/// Keeps each client with its conv, so Dispose can release both.
		/// </summary>
		private List<KeyValuePair<TalipcClientConnection,ToolkitConv>> _connections =
			new List<KeyValuePair<TalipcClientConnection,ToolkitConv>>();
		
		internal TalipcDataServer(TalipcProtocol protocol,
		                          Context context, Native.Server server)
		{
			if (!ToolkitPerms.IsPermed("TALIPCSERVER"))
			    throw new ToolkitPermsException("ClientAdapterProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/TALIPCSERVER=YES REQUIRED");
			_server = server;
			_context = context;
			_protocol = protocol;
			// After this subscription, each initiate on the native server creates a new client.
			server.OnInitiate += server_OnInitiate;
		}

		/// <summary>
		/// The conv starts out connected because the peer began the conversation. The client is
		/// linked into the conv before RegisterConversation, so callbacks after registration have a
		/// target. The pair is recorded before NewClient is dispatched, and the terminate handler
		/// is attached last.
		/// </summary>
		void server_OnInitiate(object source, InitiateEventArgs iea)
		{
			ToolkitConv conv = new ToolkitConv(_protocol, _context, true);
			TalipcClientConnection client = new TalipcClientConnection(_protocol, conv,
			                                                            iea.Machine, iea.Cookie);
			conv.ClientConnection = client;
			iea.RegisterConversation(conv);
			lock (_connections)
			{
				_connections.Add(new
				                 KeyValuePair<TalipcClientConnection, ToolkitConv>(client, conv));
			}
			DispatchClient(new NewClientEventArgs(client));
			client.OnClientTerminate += OnClientTerminate;
		}
		
		/// <summary>
		/// Removes the terminating client by building a filtered replacement list instead of
		/// removing in place.
		/// </summary>
		void OnClientTerminate(object sender, EventArgs ea)
		{
			TalipcClientConnection tcc = sender as TalipcClientConnection;
			if (tcc != null)
			{
				lock (_connections)
				{
					_connections =
						_connections.Where(x => x.Key != tcc).ToList();
				}
			}
		}

		/// <summary>
		/// Runs once. It walks a copy of the pairs, detaches each terminate handler, then disposes
		/// the client and the conv. Finally it unhooks the initiate handler so no new clients
		/// arrive.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				foreach (KeyValuePair<TalipcClientConnection,ToolkitConv>
				         pair in
				         new List<KeyValuePair<TalipcClientConnection,
				         ToolkitConv>>(_connections))
				{
					pair.Key.OnClientTerminate -= OnClientTerminate;
					pair.Key.Dispose();
					pair.Value.Dispose();
				}
				_connections.Clear();
				if (_server != null)
					_server.OnInitiate -= server_OnInitiate;
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Yields only the clients whose conv still reports connected.
		/// </summary>
		public IEnumerable<ClientConnection> Conversations
		{
			get
			{
				lock (_connections)
				{
					return _connections.Select(x => x.Key).Where(x => x.Connected);
				}
			}
		}
		
		/// <summary>
		/// For each connected client it sends a terminate and polls every 100 ms until the client
		/// disconnects. Since c is pre-incremented and checked below 100, there are at most 99
		/// sleeps, about 9.9 s per client. Every client is then disposed, connected or not. The
		/// lock is held for the whole pass.
		/// </summary>
		public void TerminateAll()
		{
			lock (_connections)
			{
				foreach (KeyValuePair<TalipcClientConnection,ToolkitConv> pair in
				         _connections)
				{
					TalipcClientConnection tcc = pair.Key;
					if (tcc.Connected)
					{
						int c = 0;
						tcc.Terminate();
						while (tcc.Connected && (++c < 100))
							Thread.Sleep(100);
					}
					tcc.Dispose();
				}
				_connections.Clear();
			}
		}
	}

	/// <summary>
	/// Owns the native Context and the tracer shared by every connection, conv and data server it
	/// creates.
	/// </summary>
	public class TalipcProtocol : Protocol
	{
		private Context _context;
		/// <summary>
		/// Every trace call in the connections and convs goes through this instance.
		/// </summary>
		private IProtocolTracer _trace = new ProtocolTraceToTrace();

		/// <summary>
		/// Checks the TALIPC permission only; no Context exists until Initialize runs.
		/// </summary>
		public TalipcProtocol(ToolkitApp app)
		{
			if (!ToolkitPerms.IsPermed("TALIPC"))
				throw new ToolkitPermsException("TalipcProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/TALIPC=YES REQUIRED");
		}

		public IProtocolTracer Tracer
		{
			get { return _trace; }
		}
		
		/// <summary>
		/// Idempotent while a Context exists. Context's constructor throws if another instance is
		/// already alive, so only one protocol at a time can hold one.
		/// </summary>
		public override void Initialize()
		{
			if (_context == null)
			{
				_context = new Context();
			}
		}
		
		/// <summary>
		/// Disposing the Context closes all native conversations. A later Initialize can then
		/// create a fresh one.
		/// </summary>
		public override void Cleanup()
		{
			if (_context != null)
			{
				_context.Dispose();
				_context = null;
			}
		}
		
		public override MitaTia.Api.Communication.Connection CreateConnection(string machine, string service, string topic)
		{
			return this.CreateConnection(machine, service, topic, null);
		}
		
		/// <summary>
		/// Calls Initialize first, so this also works after Cleanup. The new conv starts
		/// disconnected until InitAckCB reports a result.
		/// </summary>
		public MitaTia.Api.Communication.Connection CreateConnection(string machine, string service, string topic, string perms)
		{
			Initialize();
			ToolkitConv conv = new ToolkitConv(this, _context, false);
			return new TalipcConnection(this, _context, conv, machine, service, topic, perms);
		}
		
		/// <summary>
		/// Registers the service/topic on the shared Context and wraps it in a data server, which
		/// runs its own permission check.
		/// </summary>
		public TalipcDataServer RegisterServer(string Service, string Topic)
		{
			Initialize();
			Native.Server server = _context.RegisterServer(Service, Topic);
			return new TalipcDataServer(this, _context, server);
		}
	}
	
	/// <summary>
	/// An application type whose connections and async queries all use one TalipcProtocol, built
	/// and initialized in each constructor.
	/// </summary>
	public class TalipcToolkitApp : ToolkitApp
	{
		private TalipcProtocol m_talipc;
		
		/// <summary>
		/// Uses the overload without perms, so the connection keeps its default PermBlocks.
		/// </summary>
		internal override Api.Communication.Connection GetConnection(string machine, string service, string topic)
		{
			return m_talipc.CreateConnection(machine, service, topic);
		}
		
		internal Api.Communication.Connection GetConnectionWithPerms(string machine, string service,
		                                                             string topic, string permBlocks)
		{
			return m_talipc.CreateConnection(machine, service, topic, permBlocks);
		}
		
		public override AsyncQuery GetAsyncQuery(string machine, string service,
		                                         string topic, Data.IAsyncThreading threadModel = null)
		{
			return new AsyncQuery(m_talipc, machine, service, topic, threadModel);
		}

		/// <summary>
		/// Skips work once the app is disposed. Otherwise it releases the protocol's native Context
		/// before the base class cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (Disposed)
				return;
			if (disposing)
			{
				if (m_talipc != null)
				{
					m_talipc.Cleanup();
					m_talipc = null;
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TalipcToolkitApp"/> class.
		/// </summary>
		public TalipcToolkitApp() : base()
		{
			m_talipc = null;
			// Initialize creates the native Context here, so constructing a second app while
			// another app's Context is alive throws TalipcException.
			m_talipc = new TalipcProtocol(this);
			m_talipc.Initialize();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TalipcToolkitApp"/> class.
		/// </summary>
		public TalipcToolkitApp(System.Reflection.Assembly mainAssembly) : base(mainAssembly)
		{
			m_talipc = null;
			m_talipc = new TalipcProtocol(this);
			m_talipc.Initialize();

		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TalipcToolkitApp"/> class.
		/// </summary>
		public TalipcToolkitApp(string username, string domain, string password) : base(username, domain, password)
		{
			m_talipc = null;
			m_talipc = new TalipcProtocol(this);
			m_talipc.Initialize();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TalipcToolkitApp"/> class.
		/// </summary>
		public TalipcToolkitApp(System.Reflection.Assembly mainAssembly, string username, string domain, string password)
			: base(mainAssembly, username, domain, password)
		{
			m_talipc = null;
			m_talipc = new TalipcProtocol(this);
			m_talipc.Initialize();
		}
		
		/// <summary>
		/// Destroys an instance of the <see cref="TalipcToolkitApp"/> class.
		/// </summary>
		~TalipcToolkitApp()
		{
			this.Dispose();
		}
		
		/// <summary>
		/// Gets TALIPC.
		/// </summary>
		public TalipcProtocol Talipc
		{
			get { return m_talipc; }
		}
	}
	
	/// <summary>
	/// Implements the native conversation callbacks for one conversation, in either role. Each
	/// callback traces the frame, routes it through the Dispatch overloads and returns true.
	/// </summary>
	internal class ToolkitConv : MitaTia.Api.Talipc.Native.Conversation, IDisposable
	{
		private Context _context;
		/// <summary>
		/// Set by the constructor and by InitAckCB, and cleared by MaybeSendTerminate.
		/// </summary>
		private bool _connected;
		/// <summary>
		/// Set when the peer's terminate arrives; it ends the wait loop in MaybeSendTerminate.
		/// </summary>
		private bool _gotTerminate;
		private TalipcProtocol _protocol;
		private Tracker _tracker;

		/// <summary>
		/// Reads 0 once Dispose has released the tracker.
		/// </summary>
		internal long TrackerId
		{
			get
			{
				if (_tracker != null)
					return _tracker.ID;
				return 0;
			}
		}
		public ToolkitConv(TalipcProtocol protocol, Context context, bool initiallyConnected)
		{
			_tracker = new Tracker(this);
			_protocol = protocol;
			_context = context;
			_connected = initiallyConnected;
		}

		public bool Connected { get { return _connected; } }
		public TalipcConnection ServerConnection { get; set; }
		public TalipcClientConnection ClientConnection { get; set; }

		/// <summary>
		/// An incoming advise reaches only ClientConnection, with its format string parsed into a
		/// DataFormat.
		/// </summary>
		public override bool AdviseCB(bool defer, bool ackReq, string format, string item)
		{
			_protocol.Tracer.Trace(_tracker.ID,
			                       TraceMessage.MessageType.Advise,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, item, format);
			Dispatch(new NewAdviseEventArgs(new ClientAdvise(ClientConnection, item,
			                                                 DataFormatUtils.FromString(format))));
			return true;
		}
		
		/// <summary>
		/// The response flag chooses the trace type: true traces as RequestData, false as
		/// AdviseData. The DataMessage takes its length from the array itself.
		/// </summary>
		public override bool DataCB(bool response, bool ackReq, string format, byte[] data, string item, bool bNotLastPage)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       response ? TraceMessage.MessageType.RequestData :
			                       	TraceMessage.MessageType.AdviseData,
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, item, format, null, data, bNotLastPage);
			Dispatch(new DataMessage(response, item, format, data, (uint)data.Length, bNotLastPage));
			return true;
		}
		
		/// <summary>
		/// Both Dispatch overloads are called; each one skips its target if it is null, so only the
		/// role actually linked receives the ack.
		/// </summary>
		public override bool ExecAckCB(string exec, ushort status)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.ExecuteAck,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, exec, null, status);
			Dispatch(new ExecuteAckMessage(status, exec));
			Dispatch(new NewExecuteAckEventArgs(new ClientExecuteAck(ClientConnection, status, exec)));
			return true;
		}
		
		/// <summary>
		/// Stores the init result, so a failed init leaves the conv disconnected and
		/// MaybeSendTerminate sends nothing later.
		/// </summary>
		public override bool InitAckCB(string service, string topic, bool result, bool final)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.InitAck,
			                       TraceMessage.MessageDir.Incoming,
			                       null, service, topic, null, null, result ? 1 : 0);
			_connected = result;
			Dispatch(new InitAckMessage(result));
			return true;
		}
		
		public override bool PokeCB(string format, byte[] data, string item)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.Poke,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, item, format, null, data);
			Dispatch(new NewPokeEventArgs(new ClientPoke(ClientConnection, item,
			                                      new RawData(data, DataFormatUtils.FromString(format)))));
			return true;
		}
		
		public override bool ExecuteCB(string exec)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.Execute,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, exec);
			Dispatch(new ExecuteMessage(exec));
			Dispatch(new NewExecuteEventArgs(new ClientExecute(ClientConnection, exec)));
			return true;
		}
		
		public override bool Request2CB(string format, string item, bool paged)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.Request,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, item, format);
			Dispatch(new NewRequestEventArgs(new ClientRequest(ClientConnection, item,
			                                            DataFormatUtils.FromString(format))));
			return true;
		}
		
		/// <summary>
		/// Replies with a terminate if still connected, then notifies both roles. _gotTerminate is
		/// set only after all of that.
		/// </summary>
		public override bool TerminateCB()
		{
			MessageAppEx.LogSev(Severity.Info, "Received Talipc Terminate [Object/{0}]", TrackerId);
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.Terminate,
			                       TraceMessage.MessageDir.Incoming);
			MaybeSendTerminate();
			Dispatch(new TerminateMessage());
			if (ClientConnection != null)
				Dispatch(new NewTerminateEventArgs(ClientConnection));
			_gotTerminate = true;
			return true;
		}
		
		public override bool UnadviseCB(string format, string item)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.Unadvise,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, item, format);
			Dispatch(new NewUnadviseEventArgs(new ClientAdvise(ClientConnection, item,
			                                            DataFormatUtils.FromString(format))));
			return true;
		}

		public override bool OtherAckCB(string item, ushort status)
		{
			_protocol.Tracer.Trace(TrackerId,
			                       TraceMessage.MessageType.OtherAck,  
			                       TraceMessage.MessageDir.Incoming,
			                       null, null, null, item, null, status);
			Dispatch(new OtherAckMessage(status, item));
			return true;
		}
		
		/// <summary>
		/// Protocol messages go only to the outbound connection; a null ServerConnection drops
		/// them.
		/// </summary>
		private void Dispatch(TalipcMessage msg)
		{
			if (ServerConnection != null)
				ServerConnection.Dispatch(msg);
		}
		
		/// <summary>
		/// Server-side events go only to the linked client; a null ClientConnection drops them.
		/// </summary>
		private void Dispatch(EventArgs msg)
		{
			if (ClientConnection != null)
				ClientConnection.Dispatch(msg);
		}
		
		/// <summary>
		/// Clearing _connected before sending means at most one terminate per connected period, and
		/// a nested call skips. It then waits up to 10 × 50 ms, 500 ms in all, for the peer's
		/// terminate.
		/// </summary>
		public void MaybeSendTerminate()
		{
			if (_connected)
			{
				_connected = false;
				_protocol.Tracer.Trace(TrackerId,
				                       TraceMessage.MessageType.Terminate,
				                       TraceMessage.MessageDir.Outgoing,
				                       null, null, null, null, null, 0);

				MessageAppEx.LogSev(Severity.Info, "Sending Talipc Terminate [Object/{0}]", TrackerId);
				Terminate();
				for (int i = 0; i < 10 && !_gotTerminate; i++)
				{
					System.Threading.Thread.Sleep(50);
				}
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
		}
		
		/// <summary>
		/// Runs the base dispose, then a terminate if still connected. The tracker is released only
		/// once, because it is nulled afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			MaybeSendTerminate();
			if (_tracker != null)
			{
				_tracker.Dispose();
				_tracker = null;
				GC.SuppressFinalize(this);
			}
		}
	}
}

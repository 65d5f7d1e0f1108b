using System;
using System.Collections.Generic;
using System.Linq;

using MitaTia.Api.ClientAdapter.Native;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.ClientAdapter
{
	/// <summary>
	/// Represents an individual TSIP connection using the ClientAdapterProtocol.  This type should not be created directly:  use 
	/// ClientAdapterProtocol.CreateConnection(...) to obtain an instance of one of these objects.
	/// </summary>
	public class ClientAdapterConnection : Connection
	{
		ToolkitAdapter _conv = null;
		string _machine;
		string _service;
		string _topic;
		string _user;
		string _domain; 
		Mode _mode;
		ClientAdapterProtocol _prot;
		/// <summary>
		/// _prot and _protocol always hold the same object; sends and tracing use _protocol.
		/// </summary>
		ClientAdapterProtocol _protocol;
		string _glx2Token;
		QueryList _queries = new QueryList();
		List<ClientAdapterConnection> _subConnections = new List<ClientAdapterConnection>();

		/// <summary>
		/// Possible modes of operation for the connection.
		/// </summary>
		public enum Mode { CA, NativeTalipc, CADirectConnect };

		/// <summary>
		/// Creates an instance of this connection type.
		/// </summary>
		/// <param name="machine">the remote machine specification</param>
		/// <param name="service">the remote service specification</param>
		/// <param name="topic">the remote topic specification</param>
		/// <param name="protocol">the protocol object used to create this connection</param>
		public ClientAdapterConnection(string machine, string service, string topic, ClientAdapterProtocol protocol) 
		{
			if (!Api.Perms.ToolkitPerms.IsPermed("CA")) {
				throw new ToolkitPermsException("ClientAdapterProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/CA=YES REQUIRED");
			}
			// Checked before any field is set, so an unpermitted service throws before a
			// connection exists.
			Api.Perms.ToolkitPerms.ConfirmPermedForService(service);
			_protocol = protocol;
			_machine = machine;
			_service = service;
			_topic = topic;
			_user = null;
			_domain = null;

			_prot = protocol;
			_mode = Mode.CA;

			// A MimedorToolkit XAPIServer value starting with Y, in any case, switches to
			// direct-connect mode; the default is "N". Only this constructor reads the setting.
			ConfigSection v2 = new ConfigSection("MimedorToolkit");
			if ( v2.GetValue("XAPIServer","N").ToUpper().StartsWith("Y") ) {
				_mode = Mode.CADirectConnect;
			}
		}

		public ClientAdapterConnection(string machine, string service, string topic, ClientAdapterProtocol protocol, Mode mode)
		{
			if (!Api.Perms.ToolkitPerms.IsPermed("CA")) {
				throw new ToolkitPermsException("ClientAdapterProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/CA=YES REQUIRED");
			}
			Api.Perms.ToolkitPerms.ConfirmPermedForService(service);
			_protocol = protocol;
			_machine = machine;
			_service = service;
			_topic = topic;
			_user = null;
			_domain = null;
			_prot = protocol;
			// The caller's mode is used as given, without reading the XAPIServer setting.
			_mode = mode;
		}

		/// <summary>
		/// Creates an instance of this connection type that connects as a difference user.
		/// </summary>
		/// <param name="machine">the remote machine specification</param>
		/// <param name="service">the remote service specification</param>
		/// <param name="topic">the remote topic specification</param>
		/// <param name="protocol"></param>
		/// <param name="user">the user specification</param>
		/// <param name="domain">the domain specification</param>
		public ClientAdapterConnection(string machine, string service, string topic, ClientAdapterProtocol protocol, string user, string domain)
		{
			if (!Api.Perms.ToolkitPerms.IsPermed("CA")) {
				throw new ToolkitPermsException("ClientAdapterProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/CA=YES REQUIRED");
			}
			Api.Perms.ToolkitPerms.ConfirmPermedForService(service);
			_protocol = protocol;
			_machine = machine;
			_service = service;
			_topic = topic;
			_user = user;
			_domain = domain;
			_prot = protocol;
			// User connections always use CA mode.
			_mode = Mode.CA;
		}

		/// <summary>
		/// Called by queries to attach to a Connection.  Is always internal to the Api.
		/// </summary>
		/// <param name="query"></param>
		internal override void AttachQuery(Query query)
		{
			// The query is added before connecting, so it receives the InitAck that Connect waits
			// for.
			_queries.Add(query);

			// Every attach builds a new adapter and disposes the one it replaces.
			if (_conv != null)
			{
				_conv.Dispose();
			}
			_conv = new ToolkitAdapter(_protocol, _user, _domain, _machine, _service, _topic, (int)_mode, this);
			_conv.ServerConnection = this;
			MessageAppEx.LogSev(Severity.Info, "Sending MimedorCA Init [Object/{0}]:  ConnectClient('{1}','{2}','{3}','{4}')", _conv.TrackerId, _machine, _service, _topic, PermBlocks);
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Init, TraceMessage.MessageDir.Outgoing, _machine, _service, _topic, null, null, null, null, null);

			// The token from SetUserToken is applied before Connect.
			if (_glx2Token != null)
			{
				_conv.SetToken(_glx2Token);
			}

			// A failed connect throws, and the query stays in the list and stays Attached.
			if (!_conv.Connect())
				throw new TalipcException("Unable to connect");
		}

		/// <summary>
		/// Called by queries to detach themselves from the Api.  Is always internal to the Api.
		/// </summary>
		/// <param name="query"></param>
		internal override void DetachQuery(Query query)
		{
			_queries.Remove(query);
		}

		/// <summary>
		/// Always false, so Query never waits on its terminate event for this connection type.
		/// </summary>
		internal override bool DoesSendTerminate
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Indicates whether or not the connection to the W_BRIDGE (W_GLUE_BUS) is established.
		/// </summary>
		public override bool Connected
		{
			get
			{
				if (_conv != null && _conv.Connected)
				{
                    // In CA mode the result also depends on the application-wide server-connection
                    // flag.
                    if (_mode != Mode.CA)
                    {
                        // other modes don't have to wait for W_GLUE to receive connection status
                        return true;
                    }
                    else
                        return ToolkitApp._serverCon;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the machine specified in the constructor to the ClientAdapterConnection.
		/// </summary>
		public override string Machine
		{
			get
			{
				return _machine;
			}
		}

		/// <summary>
		/// Gets the service specified in the constructor of the ClientAdapterConnection.
		/// </summary>
		public override string Service
		{
			get
			{
				return _service;
			}
		}

		/// <summary>
		/// Gets the topic specified in the constructor of the ClientAdapterConnection.
		/// </summary>
		public override string Topic
		{
			get
			{
				return _topic;
			}
		}

		internal override QueryList AttachedQueries
		{
			get
			{
				return _queries;
			}
		}

		internal override bool _SendExecute(string szItem)
		{
			if (_conv == null)
				return false;
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Execute, TraceMessage.MessageDir.Outgoing, null, null, null, szItem, null, null, null, null);
			return _conv.Execute(szItem);
		}

		/// <summary>
		/// Always throws; Query only calls this when connected.
		/// </summary>
		internal override bool _SendExecuteAck(UInt32 nStatus, string szItem)
		{
			throw new NotImplementedException("ExecuteAcks are only supported by a Talipc connection, not a ClientAdapterConnection");
		}

		internal override bool _SendRequest(string szItem, string szFormat, bool usePaged = false)
		{
			if (_conv == null)
				return false;
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Request, TraceMessage.MessageDir.Outgoing, null, null, null, szItem, szFormat, null, null, null);
			return _conv.Request(szItem, szFormat, usePaged);
		}

		internal override bool _SendAdvise(string szItem, string szFormat)
		{
			if (_conv == null)
				return false;
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Advise, TraceMessage.MessageDir.Outgoing, null, null, null, szItem, szFormat, null, null, null);
			return _conv.Advise(szItem, szFormat);
		}

		internal override bool _SendUnadvise(string szItem, string szFormat)
		{
			if (_conv == null)
				return false;
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Unadvise, TraceMessage.MessageDir.Outgoing, null, null, null, szItem, szFormat, null, null, null);
			return _conv.Unadvise(szItem, szFormat);
		}

		internal override bool _SendTerminate()
		{
			if (_conv == null)
				return false;
			// Always reports success once an adapter exists; whether a terminate is actually sent
			// is up to the adapter.
			_conv.MaybeSendTerminate();
			return true;
		}

		internal override bool _SendPoke(string szItem, string szFormat, byte[] pData, int nLen)
		{
			if (_conv == null)
				return false;
			_protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Poke, TraceMessage.MessageDir.Outgoing, null, null, null, szItem, szFormat, null, pData, null);
			return _conv.Poke(szItem, szFormat, pData);
		}

		protected override void Dispose(bool disposing)
		{
			// Sub-connections are disposed only when an adapter exists, and only on the explicit
			// Dispose path.
			if (_conv != null)
			{
				if (disposing)
				{
					foreach (var subConn in _subConnections)
					{
						subConn.Dispose(disposing);
					}
					_subConnections.Clear();

					_conv.Dispose();
					_conv = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The token is stored here and applied on the next AttachQuery.
		/// </summary>
		internal override void SetUserToken(string glx2)
		{
			_glx2Token = glx2;
		}
	}
}

/*
 * Manages the one native Talipc context allowed per process. The constructor calls TNInit, records
 * itself in a static slot and installs default callbacks routed to a MessageRoutingConversation.
 * ConnectClient starts an outbound conversation and registers its native handle with the
 * Conversation object, whether or not the initiate succeeded. Dispose closes every conversation,
 * then the native context, then clears the static slot so a new Context can be built.
 */
using System;
using System.Windows.Forms;
using MitaTia.Api.Exceptions;
using MitaTia.Api.Application;

namespace MitaTia.Api.Talipc.Native
{
	public class Context : IDisposable
	{
		private IntPtr      m_pContext = IntPtr.Zero;
		private static Context s_instance = null;   // Only one Context has ever been supported.
		
		public Context()
		{
			// A second Context cannot be constructed while another Context instance is still
			// alive.
			if (s_instance != null)
			{
				m_pContext = IntPtr.Zero;
				throw new TalipcException("Context already created.");
			}
			
			if (Talipc.TNInit(out m_pContext, 1) != 1)
			{
				m_pContext = IntPtr.Zero;
				throw new TalipcException("Failed to TNInit");
			}
			
			s_instance = this;
			ServerListener = new MessageRoutingConversation(this);
			Talipc.IProcs p = Talipc.GetProcs(ServerListener);
			Talipc.TNSetDefDDEProcs(m_pContext, p);
		}
		
		// Will destroy a Talipc client Context
		public void Dispose()
		{
			if (m_pContext != IntPtr.Zero)
			{
				Conversation.CloseAll();
				Talipc.TNClose(m_pContext);
				m_pContext = IntPtr.Zero;
				s_instance = null;
			}
		}

		public static Context Instance
		{
			get { return s_instance; }
		}

		public Server RegisterServer(string service, string topic)
		{
			return new Server(this, service, topic);
		}

		private bool MyInitiate(IntPtr tnContext, ref IntPtr pConv,
		                        string szMachine, string szService, string szTopic,
		                        string szPermBlocks,
		                        Talipc.IProcs pProcs)
		{
			// When no blocks are given, a fixed default list is sent with the initiate.
			if (string.IsNullOrEmpty(szPermBlocks))
				szPermBlocks = "USER,EXCHANGE,ADMIN,DOTNETTOOLKIT,MKTSOURCE";
			return (Talipc.TNInitiateEx2(tnContext, ref pConv, szMachine, szService,
			                             szTopic, pProcs, szPermBlocks) != 0);
		}

		public bool ConnectClient(string machine, string service,
		                          string topic, Conversation conv)
		{
			// Passes a non-empty block list, so the substitution in MyInitiate does not apply
			// here.
			return ConnectClient(machine, service, topic, "USER,EXCHANGE,ADMIN,MKTSOURCE", conv);
		}
		
		public bool ConnectClient(string machine, string service,
		                          string topic, string permBlocks, Conversation conv)
		{
			IntPtr     pConv = IntPtr.Zero;
			
			bool todieonfailure = MyInitiate(m_pContext, ref pConv,
			                                 machine, service, topic, permBlocks, null) ;
			// A failed initiate registers a zero handle, so the conv holds no native conversation.
			if (!todieonfailure)
				pConv = IntPtr.Zero;
			conv.RegisterConv(pConv, machine, service, topic);
			return todieonfailure;
		}

		internal MessageRoutingConversation ServerListener { get; private set; }

		internal IntPtr Handle { get { return m_pContext; } }
	}
}

using System;
using System.Linq;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// Represents a query to a subscription data server via the TSIP protocol.  
    /// </summary>
    public abstract class Query : IDisposable
    {
        /// <summary>
        /// Set by InitAck, and by Dispose, which releases a thread blocked in Connect.
        /// </summary>
        private readonly ManualResetEvent m_evtConnected;
        /// <summary>
        /// Set when a Terminate arrives; DoDetach waits on it only when the connection says it
        /// sends a terminate back.
        /// </summary>
        private readonly ManualResetEvent m_evtTerminate;
        private bool m_disposed;
        /// <summary>
        /// True only after this side sent the terminate, so _ClientTerm can tell a client-side
        /// close from a server-side one.
        /// </summary>
        private bool m_clientTerm;
        private readonly Application.Tracker m_tracker = null;
        private Connection m_pConnection;
        private bool m_Attached;

        /// <summary>
        /// Constructs an instance of a Query
        /// </summary>
        /// <param name="protocol">the Protocol instance (i.e. the ToolkitApp) to use</param>
        /// <param name="machine">the Machine specification to use</param>
        /// <param name="service">the Service specification to use</param>
        /// <param name="topic">the Topic specification to use</param>
        protected Query(Protocol protocol, string machine, string service, string topic)
        {
            m_tracker = new Tracker(this);
            m_disposed = false;
            m_evtTerminate = new ManualResetEvent(false);
            m_evtConnected = new ManualResetEvent(false);
            m_clientTerm = false;

            TerminateCode = 0;
            // The connection is created here once and reused by every Connect and Disconnect cycle
            // until Dispose, which sets it to null.
            m_pConnection = protocol.CreateConnection(machine, service, topic);
        }

        /// <summary>
        /// Releases resources when the query is finalized.
        /// </summary>
        ~Query()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the PERM-BLOCKS to use for this query, overriding the value, if any, set via app.config/YPERMS.INI.
        /// <remarks>
        /// NB:  Takes the value ADMIN,DOTNETTOOLKIT,EXCHANGE,MKTSOURCE,USER by default.
        /// </remarks>
        /// </summary>
        public string PermBlocks
        {
            get
            {
                // A null connection means the query was disposed or was built without a protocol;
                // both cases throw.
                if (m_pConnection == null)
                    throw new NotImplementedException("can only get/set PermBlocks for queries created via GetQuery/GetAsyncQuery or with a Protocol argument.");
                return m_pConnection.PermBlocks;
            }
            set
            {
                if (m_pConnection == null)
                    throw new NotImplementedException("can only get/set PermBlocks for queries created via GetQuery/GetAsyncQuery or with a Protocol argument.");
                m_pConnection.PermBlocks = value;
            }
        } 

        /// <summary>
        /// Connects to the specification set in the constructor of this query.  You should use the Connected property to control whether or not you can do something.  If 
        /// Connect returns false, you should call Disconnect to free any associated network resources.
        /// </summary>
        /// <param name="waitTimeout">
        /// For synchronous queries, this specifies the timeout used when waiting for a connection to be established.
        /// For asynchronous queries, this parameter specifies the wait between TSIP connections.
        /// </param>
        public bool Connect(int waitTimeout = -1)
        {
            return Connect(null, waitTimeout);
        }

        /// <summary>
        /// Connects the Subscription data server using a GLX2 token.  You should use the Connected property to control whether or not you can do something.  If 
        /// Connect returns false, you should call Disconnect to free any associated network resources.
        /// </summary>
        /// <param name="glx2Token">the GLX2 token used for the connection</param>
        /// <param name="waitTimeout">
        /// For synchronous queries, this specifies the timeout used when waiting for a connection to be established.
        /// For asynchronous queries, this parameter specifies the wait between TSIP connections.
        /// </param>
        public bool Connect(string glx2Token, int waitTimeout = -1)
        {
            // Dispose nulls m_pConnection, so this is the disposed check.
            if (m_pConnection == null)
                throw new ToolkitException("ERROR: disposed?");

            if(Attached)
                throw new ToolkitException("ERROR: Cannot call Connect() on query that is already attached.");

            // Both events are reset before attaching, so a signal from an earlier connection
            // cannot satisfy this wait.
            m_evtConnected.Reset();
            m_evtTerminate.Reset();

            m_clientTerm = false;
            // Attached must be true before AttachQuery, because the InitAck handled during attach
            // may set it back to false on a permission failure.
            Attached = true;

            m_pConnection.SetUserToken(glx2Token);
            m_pConnection.AttachQuery(this);

            // give the connection time to establish itself
            if (!m_evtConnected.WaitOne(waitTimeout))
            {
                DoDetach(false);
                return false;
            }
            // The wait can also end because of a failed InitAck or a Dispose, so the state is
            // checked again instead of returning true.
            return Connected;
        }

        /// <summary>
        /// Disconnects this query from the TSIP service/topic, freeing any resources that were created via Connect.
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            if (m_pConnection == null)
                throw new ToolkitException("ERROR: disposed?");

            // A failed Connect has detached the query already, so there is nothing left to free.
            if (!Attached)
                return false;

            DoDetach(true);

            return true;
        }

        /// <summary>
        /// allowWaitForTerminate is false on the timeout and received-terminate paths, where
        /// waiting for another Terminate would only stall.
        /// </summary>
        private void DoDetach(bool allowWaitForTerminate)
        {
            if (Attached)
            {
                if (Connected)
                {
                    Terminate();
                    if ( m_pConnection.DoesSendTerminate && allowWaitForTerminate ) {
                        // Waits at most one second; a timeout is only logged and the detach still
                        // goes ahead.
                        if (!m_evtTerminate.WaitOne(1000, false))
                            MessageAppEx.LogSev(Severity.Warning, "Timed out waiting for terminate to complete.");
                    }
                }
                // Cleared before DetachQuery, so messages that arrive during the detach already
                // see the query as unattached.
                Attached = false;

                m_pConnection.DetachQuery(this);
            }
        }

        /// <summary>
        /// disposes of the unmanaged resources associated with this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        
        /// <summary>
        /// gets the dispose status of this object.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return m_disposed;
            }
        }

        /// <summary>
        /// disposes of unmanaged resources and removes this query from the parent's list of queries.
        /// </summary>
        /// <param name="disposing">true if invoked from Dispose(); false if invoked from Finalize()</param>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
                return;

            m_disposed = true;

            if (disposing)
            {
                // Releases any thread still blocked in Connect before the connection is torn down.
                m_evtConnected.Set();
                if (Attached)
                {
                    DoDetach(true);
                    Attached = false;
                }

                if (m_pConnection != null)
                {
                    // The query owns its connection, so disposing the query also disposes the
                    // connection.
                    m_pConnection.Dispose();
                    m_pConnection = null;
                }

                m_tracker.Dispose();
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// gets true if the query is connected; false if it is not.
        /// </summary>
        public bool Connected
        {
            get
            {
                // All three conditions are needed: the query attached, the connection not yet
                // disposed, and the connection itself connected.
                return m_Attached && m_pConnection != null && m_pConnection.Connected;
            }
        }

        /// <summary>
        /// some protocols use this to determine if the query should be "attached" to a query manager to process messages.
        /// </summary>
        public bool Attached
        {
            get
            {
                // Reads as false after Dispose even if the flag was never cleared.
                return m_Attached && m_pConnection != null;
            }
            private set
            {
                m_Attached = value;
            }
        }

        /// <summary>
        /// gets the term code this query sent to the data server on close.
        /// </summary>
        public UInt32 TerminateCode { get; set; }

        /// <summary>
        /// Gets the Machine specification of this query.
        /// </summary>
        public string Machine
        {
            get
            {
                // An unattached or disposed query returns "" rather than touching the connection.
                if (!Attached)
                    return "";
                return m_pConnection.Machine;
            }
        }

        /// <summary>
        /// Gets the Service specification of this query.
        /// </summary>
        public string Service
        {
            get
            {
                if (!Attached)
                    return "";
                return m_pConnection.Service;
            }
        }

        /// <summary>
        /// Gets the Topic specification of this query.
        /// </summary>
        public string Topic
        {
            get
            {
                if (!Attached)
                    return "";
                return m_pConnection.Topic;
            }
        }

        /// <summary>
        /// Terminate and InitAck are handled here for the connection state; all other message types
        /// go to the subclass.
        /// </summary>
        internal void _OuterReceiveMessage(TalipcMessage pMessage)
        {
            if (pMessage.GetMsgType() == TalipcMessage.MessageType.Terminate)
            {
                // received terminate, get out of connected state
                m_evtTerminate.Set();
                // The subclass is notified before the detach, while Attached is still true.
                TerminateNotify();

                if (Attached)
                {
                    DoDetach(false);
                    return;
                }
            }
            else if (pMessage.GetMsgType() == TalipcMessage.MessageType.InitAck)
            {
                if (((InitAckMessage)pMessage).Result == false)
                {
                    // the root cause of this is invalid permission to the subscription data server (a common mistake is not specifying
                    // enough permissions in the .app.config file).
                    if (Attached)
                    {
                        Attached = false;
                        m_pConnection.DetachQuery(this);
                    }
                }
                // Set whether or not the init succeeded; Connect tells the two apart by reading
                // Connected afterwards.
                m_evtConnected.Set();
            }
            else
            {
                _ReceiveMessage(pMessage);
            }
        }

        internal virtual bool _ClientTerm()
        {
            return m_clientTerm;
        }

        internal void _SetCode(UInt32 dwCode)
        {
            TerminateCode = dwCode;
        }

        internal abstract void _ReceiveMessage(TalipcMessage pMessage);

        /// <summary>
        /// Sends an execute to the current connection.
        /// </summary>
        /// <param name="szItem">the item to execute</param>
        /// <returns>returns true if it was possible to send the execute:  it generally does not say anything about whether or not the execute was successful</returns>
        protected bool SendExecute(string szItem)
        {
            // Every Send method returns false without sending when the query is not connected.
            return Connected && m_pConnection._SendExecute(szItem);
        }
        /// <summary>
        /// Sends a request to the current connection.
        /// </summary>
        /// <param name="szItem">the item to request</param>
        /// <param name="szFormat">the data format</param>
        /// <param name="usePaged">indicating the request should be sent using the paged API</param>
        /// <returns>returns true if it was possible to send the request: it generally does not say anything about whether or not the request was successful</returns>
        protected bool SendRequest(string szItem, string szFormat, bool usePaged = false)
        {
            return Connected && m_pConnection._SendRequest(szItem, szFormat, usePaged);
        }
        /// <summary>
        /// Sends an advise to the current connection.
        /// </summary>
        /// <param name="szItem">the item to advise</param>
        /// <param name="szFormat">the data format</param>
        /// <returns>returns true if it was possible to send the advise: it generally does not say anything about whether or not the advise was successful</returns>
        protected bool SendAdvise(string szItem, string szFormat)
        {
            return Connected && m_pConnection._SendAdvise(szItem, szFormat);
        }
        /// <summary>
        /// Sends an unadvise to the current connection.
        /// </summary>
        /// <param name="szItem">the advised item to unadvise</param>
        /// <param name="szFormat">the data format</param>
        /// <returns>returns true if it was possible to send the unadvise: it generally does not say anything about whether or not the unadvise was successful</returns>
        protected bool SendUnadvise(string szItem, string szFormat)
        {
            return Connected && m_pConnection._SendUnadvise(szItem, szFormat);
        }
        /// <summary>
        /// Sends a poke to the current connection.
        /// </summary>
        /// <param name="szItem">the item to poke</param>
        /// <param name="szFormat">the data format</param>
        /// <param name="pData">the poke data</param>
        /// <param name="nLen">the length of the buffer</param>
        /// <returns>returns true if it was possible to send the poke: it generally does not say anything about whether or not the poke was successful</returns>
        protected bool SendPoke(string szItem, string szFormat, byte[] pData, int nLen)
        {
            return Connected && m_pConnection._SendPoke(szItem, szFormat, pData, nLen);
        }
        /// <summary>
        /// Sends an execute ack to the current connection.
        /// </summary>
        /// <param name="nStatus">the status to send </param>
        /// <param name="szItem">the item being executed</param>
        /// <returns>returns true if it was possible to send the execute ack: it generally does not say anything about whether or not the execute ack was received</returns>
        protected bool SendExecuteAck(UInt32 nStatus, string szItem)
        {
            return Connected && m_pConnection._SendExecuteAck(nStatus, szItem);
        }

        /// <summary>
        /// Terminates this query from the other side.
        /// </summary>
        private void Terminate()
        {
            if (Connected)
            {
                m_clientTerm = true;
                m_pConnection._SendTerminate();
            }
        }
        /// <summary>
        /// method called when the data server has acknowledged a terminate.
        /// </summary>
        protected abstract void TerminateNotify();
    }
}

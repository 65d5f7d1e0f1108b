using System;
using System.Collections.Generic;
using System.Linq;
using MitaTia.Api.Data;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// ClientConnection is a representation of the client state to the server. 
    /// </summary>
    public abstract class ClientConnection : IDisposable
    {
        public delegate void NewAdviseHandler(object sender, NewAdviseEventArgs naea);
        public delegate void NewUnadviseHandler(object sender, NewUnadviseEventArgs naea);
        public delegate void NewRequestHandler(object sender, NewRequestEventArgs nrea);
        public delegate void NewPokeHandler(object sender, NewPokeEventArgs npea);
        public delegate void NewExecuteHandler(object sender, NewExecuteEventArgs neea);
        public delegate void NewExecuteAckHandler(object sender, NewExecuteAckEventArgs neea);
        public delegate void ClientTerminateHandler(object sender, EventArgs ea);

        /// <summary>
        /// AdviseStore contains all advises on the server for a single client.
        /// <see cref="ClientAdvise"/>
        /// </summary>
        public class AdviseStore : IEnumerable<ClientAdvise>
        {
            private Dictionary<string, ClientAdvise> _map = new Dictionary<string,ClientAdvise>();

            public AdviseStore()
            {
            }

            /// <summary>
            /// Returns true when the item is not yet stored. Dispatch uses this to reject a
            /// duplicate advise and to reject an unadvise for an unknown item.
            /// </summary>
            public bool NewAdvise(string item)
            {
                return !_map.ContainsKey(item);
            }

            public void AddAdvise(string item, ClientAdvise advise)
            {
                // The indexer overwrites, so only the latest advise for an item is kept.
                _map[item] = advise;
            }

            public void Unadvise(string item)
            {
                ClientAdvise advise;
                if (_map.TryGetValue(item, out advise))
                {
                    // The advise is removed before its event fires, so a handler sees the store
                    // without it.
                    _map.Remove(item);
                    advise.Unadvise();
                }
            }

            public void UnadviseAll()
            {
                // A snapshot is iterated, so handlers that change the store do not break
                // enumeration. The map is cleared afterwards.
                foreach (ClientAdvise advise in new List<ClientAdvise>(_map.Values))
                {
                    advise.Unadvise();
                }
                _map.Clear();
            }

            public IEnumerator<ClientAdvise> GetEnumerator()
            {
                // This enumerates the live values, so the store must not change while the
                // enumeration is in progress.
                return _map.Values.GetEnumerator();
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _map.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// Construct a client connection
        /// </summary>
        /// <param name="peer">peer name</param>
        /// <param name="cookie">client cookie</param>
        public ClientConnection(string peer, byte[] cookie)
        {
            // A tracker is created per connection and released in Dispose. TrackerId reads 0 once
            // it has been released.
            _tracker = new MitaTia.Api.Application.Tracker(this);
            m_peer = peer;
            m_cookie = cookie;
        }

        /// <summary>
        /// Peer name.
        /// </summary>
        public string Peer
        {
            get { return m_peer; }
        }
        
        /// <summary>
        /// Client cookie.
        /// </summary>
        public byte[] Cookie
        {
            get { return m_cookie; }
        }
        
        /// <summary>
        /// Notification for a new advise.
        /// </summary>
        public event NewAdviseHandler OnNewAdvise;

        /// <summary>
        /// Notification for new unadvise.
        /// </summary>
        public event NewUnadviseHandler OnNewUnadvise;

        /// <summary>
        /// Notification for new data request.
        /// </summary>
        public event NewRequestHandler OnNewRequest;

        /// <summary>
        /// Notification for new data poke.
        /// </summary>
        public event NewPokeHandler OnNewPoke;

        /// <summary>
        /// Notification for new execute.
        /// </summary>
        public event NewExecuteHandler OnNewExecute;

        /// <summary>
        /// Notification for new execute ack.
        /// </summary>
        public event NewExecuteAckHandler OnNewExecuteAck;

        /// <summary>
        /// Notification for client disconnect.
        /// </summary>
        public event ClientTerminateHandler OnClientTerminate;

        /// <summary>
        /// This client connection's advise store.
        /// </summary>
        /// <see cref="ClientConnection.AdviseStore"/>
        public AdviseStore Store { get { return _store; } }

        #region Implementation (Not for general use)

        internal MitaTia.Api.Application.Tracker _tracker;

        internal long TrackerId 
        { 
            get 
            {
                if (_tracker == null)
                    return 0;
                else
                    return _tracker.ID;
            }
        }

        public void Dispose()
        {
            // Null-checking and then clearing the tracker makes a repeated Dispose a no-op.
            if (_tracker != null)
            {
                _tracker.Dispose();
                _tracker = null;
                GC.SuppressFinalize(this);
            }
        }

        public abstract bool Terminate();
        public abstract bool Connected { get; }
        public abstract void _RequestRespond(string item, params RawData[] data);
        public abstract void _RequestNak(string item, DataFormat format, ushort status);
        public abstract void _AdviseAck(ushort status, string item, DataFormat format);
        public abstract void _AdviseData(RawData data, string item);
        public abstract void _ExecuteAck(string exe, ushort status);
        public abstract void _PokeAck(string Item, DataFormat format, ushort status);
        public abstract bool _Execute(string command);

        protected static string MkFormatString(DataFormat fmt)
        {
            return DataFormatUtils.ToString(fmt);
        }
        protected static DataFormat MkFormat(string szFormat)
        {
            return DataFormatUtils.FromString(szFormat);
        }
        protected static RawData MakeData(byte[] data, string format)
        {
            return new RawData(data, DataFormatUtils.FromString(format));
        }
        internal void Dispatch(EventArgs arg)
        {
            NewAdviseEventArgs naea = arg as NewAdviseEventArgs;
            if (naea != null)
            {
                // An advise for an item already in the store is acked with status 0, and
                // OnNewAdvise is not raised.
                if (!_store.NewAdvise(naea.Advise.Item))
                {
                    _AdviseAck(0, naea.Advise.Item, naea.Advise.Format);
                }
                else
                {
                    if (OnNewAdvise != null)
                    {
                        OnNewAdvise(this, naea);
                    }

                    // The advise is stored and acked with 32768 only when a handler sets
                    // ShouldAckAdvise. With no handler, or when the handler declines, the ack is 0
                    // and the advise is not stored.
                    if (naea.ShouldAckAdvise)
                    {
                        _store.AddAdvise(naea.Advise.Item, naea.Advise);
                        _AdviseAck(32768,
                                   naea.Advise.Item, naea.Advise.Format);
                    }
                    else
                    {
                        _AdviseAck(0,
                                   naea.Advise.Item, naea.Advise.Format);
                    }
                }
            }

            NewUnadviseEventArgs nua = arg as NewUnadviseEventArgs;
            if (nua != null)
            {
                // Only a stored item is unadvised. Its OnUnadvise fires, then the 32768 ack is
                // sent, then OnNewUnadvise is raised, in that order. An unknown item gets status 0
                // and no events.
                if (!_store.NewAdvise(nua.Advise.Item))
                {
                    _store.Unadvise(nua.Advise.Item);
                    _AdviseAck(32768, nua.Advise.Item, nua.Advise.Format);
                    if (OnNewUnadvise != null)
                        OnNewUnadvise(this, nua);
                }
                else
                {
                    _AdviseAck(0, nua.Advise.Item, nua.Advise.Format);
                }
            }

            // The casts are independent and not exclusive, so an argument type derived from more
            // than one of these would be dispatched to each matching handler.
            NewExecuteEventArgs exargs = arg as NewExecuteEventArgs;
            if(exargs != null)
            {
                if (OnNewExecute != null)
                    OnNewExecute(this, exargs);
            }

            NewExecuteAckEventArgs neea = arg as NewExecuteAckEventArgs;
            if(neea != null)
            {
                if (OnNewExecuteAck != null)
                    OnNewExecuteAck(this, neea);
            }

            NewPokeEventArgs npa = arg as NewPokeEventArgs;
            if(npa != null)
            {
                if (OnNewPoke != null)
                    OnNewPoke(this, npa);
            }

            NewRequestEventArgs nreq = arg as NewRequestEventArgs;
            if(nreq != null)
            {
                if (OnNewRequest != null)
                    OnNewRequest(this, nreq);
            }
            
            NewTerminateEventArgs term = arg as NewTerminateEventArgs;
            if (term != null)
            {
                if (OnClientTerminate != null)
                {
                    OnClientTerminate(this, term);
                }
            }
        }

        private string m_peer;
        private byte[] m_cookie;
        private AdviseStore _store = new AdviseStore();

        #endregion
    }

    /// <summary>
    /// Client execute - the execute structure and the originating client connection.
    /// <seealso cref="ClientConnection"/>
    /// </summary>
    public class ClientExecute
    {
        /// <summary>
        /// Construct a client execute structure.
        /// </summary>
        /// <param name="client">client making the execute.</param>
        /// <param name="execute">execute sent.</param>
        public ClientExecute(ClientConnection client, string execute)
        {
            m_client = client;
            m_exe = execute;
        }

        /// <summary>
        /// Execute string received.
        /// </summary>
        public string ExecuteString
        {
            get { return m_exe; }
        }
        /// <summary>
        /// Client connection this structure applies to.
        /// <see cref="ClientConnection"/>
        /// </summary>
        public ClientConnection Client
        {
            get { return m_client; }
        }

        /// <summary>
        /// Send reply back to client connection.
        /// </summary>
        /// <param name="response">response code to send.</param>
        public void Ack(ushort response)
        {
            m_client._ExecuteAck(m_exe, response);
        }

        #region Implementation (Not for general use)

        private string m_exe;
        private ClientConnection m_client;

        #endregion
    }

    /// <summary> ClientExecuteAck is an acknowledgement received by the server
    /// from a remote client regarding the outcome of an execute request.
    /// <seealso cref="ClientConnection"/>
    /// </summary>
    public class ClientExecuteAck
    {
        /// <summary>Construct a ClientExecuteAck structure</summary>
        /// <param name="client">client</param>
        /// <param name="status">status of the execute request</param>
        /// <param name="execute">execute command</param>
        public ClientExecuteAck(ClientConnection client, uint status, string execute)
        {
            m_client = client;
            m_status = status;
            m_exe = execute;
        }

        /// <summary>
        /// Execute string received.
        /// </summary>
        public string ExecuteString
        {
            get { return m_exe; }
        }

        /// <summary>
        /// Client connection associated with this structure. 
        /// <see cref="ClientConnection"/>
        /// </summary>
        public ClientConnection Client
        {
            get { return m_client; }
        }

        /// <summary>
        /// The status of the execute request.
        /// </summary>
        public uint Status
        {
            get { return m_status; }
        }

        #region Implementation (Not for general use)

        private string m_exe;
        private ClientConnection m_client;
        private uint m_status;

        #endregion
    }
    /// <summary>
    /// Data poked by a client.
    /// <see cref="ClientConnection"/>
    /// </summary>
    public class ClientPoke
    {
        /// <summary>
        /// Construct a client poke structure.
        /// </summary>
        /// <param name="client">client associated with the poke</param>
        /// <param name="item">item poked</param>
        /// <param name="data">data to apply to the item</param>
        public ClientPoke(ClientConnection client, string item, RawData data)
        {
            m_client = client;
            m_item = item;
            m_data = data;
        }

        /// <summary>
        /// Item name as provided by the client.
        /// </summary>
        public string Item
        {
            get { return m_item; }
        }
        /// <summary>
        /// Client connection this structure applies to.
        /// <see cref="ClientConnection"/>
        /// </summary>
        public ClientConnection Client
        {
            get { return m_client; }
        }

        /// <summary>
        /// Data poked from the client.
        /// <see cref="RawData"/>
        /// </summary>
        public RawData Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Response sent back to the client.
        /// <see cref="ClientConnection"/>
        /// </summary>
        /// <param name="status">response code</param>
        public void Ack(ushort status)
        {
            // The poke ack echoes the item and the format of the received data.
            m_client._PokeAck(m_item, m_data.Format, status);
        }

        #region Implementation (Not for general use)

        private RawData m_data;
        private string m_item;
        private ClientConnection m_client;

        #endregion
    }

    /// <summary>
    /// Client data request.
    /// <see cref="ClientConnection"/>
    /// </summary>
    public class ClientRequest
    {
        /// <summary>
        /// Construct a data request.
        /// </summary>
        /// <param name="client">client making the request</param>
        /// <param name="item">item requested</param>
        /// <param name="format">item's format</param>
        public ClientRequest(ClientConnection client, string item, DataFormat format)
        {
            m_client = client;
            m_item = item;
            m_format = format;
        }

        /// <summary>
        /// Item name as provided by the client.
        /// </summary>
        public string Item
        {
            get { return m_item; }
        }
        /// <summary>
        /// Item format as request by the client.
        /// <see cref="DataFormat"/>
        /// </summary>
        public DataFormat Format
        {
            get { return m_format; }
        }
        /// <summary>
        /// Client connection this structure applies to.
        /// <see cref="ClientConnection"/>
        /// </summary>
        public ClientConnection Client
        {
            get { return m_client; }
        }

        /// <summary>
        /// Nak a request.
        /// </summary>
        /// <param name="status">error code</param>
        public void Nak(ushort status)
        {
            // Nak and Respond both key the reply by item. Respond also passes the data array
            // through, and it may be empty.
            m_client._RequestNak(m_item, m_format, status);
        }

        /// <summary>
        /// Respond to the request.
        /// <see cref="RawData"/>
        /// </summary>
        /// <param name="response">data array of responding to the request</param>
        public void Respond(params RawData[] response)
        {
            m_client._RequestRespond(m_item, response);
        }

        #region Implementation (Not for general use)

        private string m_item;
        private DataFormat m_format;
        private ClientConnection m_client;

        #endregion
    }

}

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Beltafen.Desktop.Integration;

namespace Beltafen.Desktop.Integration
{
    /// <summary>
    /// COM callers bind to this interface by its GUID, so changing the GUID or member order breaks
    /// existing COM clients.
    /// </summary>
    [Guid("3083B16C-B5F0-4200-BC82-B475EC92FA30")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface INamedPipeClient
    {
        /// <summary>
        /// Initialize the pipe
        /// </summary>
        /// <param name="pipeName">Name of the pipe</param>
        void Initialize(string pipeName);

        /// <summary>
        /// Sends data to the server
        /// </summary>
        /// <param name="msgInfo">MessageInfo object containing the message/command</param>
        void SendData(string msgInfo);

        /// <summary>
        /// Connect to the pipe server
        /// </summary>
        void Connect();

        /// <summary>
        /// Close the connection to the server
        /// </summary>
        void Close();
    }
}

namespace Beltafen.Desktop.Integration.Common
{
    /// <summary>
    /// Named pipe client
    /// </summary>
    [ComVisible(true)]
    [Guid("39B7C06A-EC62-4693-8AC3-5212793E9594")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INamedPipeConnectionEvent))]
    public class NamedPipeClient : INamedPipeClient
    {
        #region Private members
        private string _pipeName;
        private NamedPipeConnection _Connection;
        /// <summary>
        /// Volatile because it is read on the reconnect path, which runs on a pool thread, while
        /// Close sets it from the caller's thread.
        /// </summary>
        private volatile bool _shutdownClient;
        readonly AutoResetEvent _connectedEvent = new AutoResetEvent(false);
        readonly AutoResetEvent _disconnectedEvent = new AutoResetEvent(false);
        #endregion

        #region Interface properties

        /// <summary>
        /// Auto reconnect on disconnection. Set true to immediately try to reconnect
        /// if lost a connection
        /// </summary>
        public Boolean AutoReconnect { get; set; }

        #endregion

        #region Interface events
        /// <summary>
        /// Triggered if a new message is received
        /// </summary>
        public event ConnectionMessageEventHandler Message;

        /// <summary>
        /// Triggered if the client is disconnected
        /// </summary>
        public event ConnectionEventHandler Disconnected;

        /// <summary>
        /// Triggerd if an error occur in the client
        /// </summary>
        public event ExceptionEventHandler Error;
        #endregion

        #region Constructors and Interface methods

        public NamedPipeClient() { }

        /// <summary>
        /// Initialize the client with the pipe name as specified
        /// </summary>
        /// <param name="name"></param>
        public void Initialize(string name = "EMS_OMS_APP_CONNECT")
        {
            // COM callers cannot use the default argument, so they must pass a pipe name
            // explicitly.
            _pipeName = name;
            // Reconnect is switched on here, so any Initialize call resets it to true even if it
            // was turned off before.
            AutoReconnect = true;
        }

        /// <summary>
        /// Call this method to send the string data to the client
        /// </summary>
        /// <param name="msg"></param>
        public void SendData(string msg)
        {
            // Messages sent before a connection exists are dropped silently rather than queued.
            if (_Connection != null)
                _Connection.SendMessage(msg);
        }

        /// <summary>
        /// Close the client
        /// </summary>
        public void Close()
        {
            // Set before closing so that the disconnect callback raised by the close does not
            // start a reconnect.
            _shutdownClient = true;
            if (_Connection != null)
            {
                _Connection.Close();
            }
        }

        /// <summary>
        /// Check the connection is alive
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            if (_Connection == null)
                return false;
            return _Connection.IsConnected();
        }
        #endregion

        /// <summary>
        /// Create the client
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private System.IO.Pipes.NamedPipeClientStream CreateClient(string name)
        {
                var pipe = new System.IO.Pipes.NamedPipeClientStream(".",
                name,
                System.IO.Pipes.PipeDirection.InOut,
                System.IO.Pipes.PipeOptions.Asynchronous |
                System.IO.Pipes.PipeOptions.WriteThrough);

                // Connect with no timeout blocks the pool thread until a server pipe with this
                // name appears.
                pipe.Connect();
                return pipe;
        }

        /// <summary>
        /// Connect to the server
        /// </summary>
        public void Connect()
        {
            // Runs on a pool thread so that a missing server does not block the caller
            // indefinitely.
            Task.Run(() => Start());
            // Waits at most 2000 ms and returns whether or not the connection opened; callers
            // cannot tell which from this method.
            _connectedEvent.WaitOne(2000);
        }

        /// <summary>
        /// Start the client connection
        /// </summary>
        private void Start()
        {
            // The client's own handlers are attached before Open, so no message or disconnect
            // raised by the new read and write tasks is missed.
            _Connection = new NamedPipeConnection("CLIENT", CreateClient(_pipeName));
            _Connection.Message += OnMessage;
            _Connection.Disconnected += OnDisconnection;
            _Connection.Error += OnError;
            _Connection.Open();
            // Set only after Open succeeds; if CreateClient throws, the task faults and the event
            // stays unsignalled.
            _connectedEvent.Set();
        }

        /// <summary>
        /// Wait for the client connection to be alive
        /// </summary>
        /// <param name="timeout"></param>
        public void WaitForConnection(int timeout = 10000)
        {
            // The event is auto-reset, so a signal already used by Connect is not seen here, and
            // this waits the full timeout.
            _connectedEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Callback for an error received
        /// </summary>
        /// <param name="error"></param>
        private void OnError(string error)
        {
            if (Error != null)
                Error(error);
        }

        /// <summary>
        /// Callback when a message is received
        /// </summary>
        /// <param name="msg"></param>
        private void OnMessage(string msg)
        {
            if (Message != null)
                Message(msg);
        }

        /// <summary>
        /// Callback when the client is disconnected
        /// </summary>
        private void OnDisconnection()
        {
            // The Disconnected event can fire more than once per connection, because both the read
            // and write tasks report it when they end.
            if (Disconnected != null)
                Disconnected();

            _disconnectedEvent.Set();

            // Reconnects from inside the disconnect callback, so a server that stays down leaves a
            // pool thread blocked in Connect.
            if (AutoReconnect && !_shutdownClient)
            {
                Connect();
            }
        }
    }
}

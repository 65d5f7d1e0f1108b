using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Beltafen.Desktop.Integration;
using System.IO.Pipes;
using System.Security.Principal;

namespace Beltafen.Desktop.Integration
{
    /// <summary>
    /// COM contract identified by its GUID; member order and signatures must stay fixed.
    /// </summary>
    [Guid("3DDC7F7E-9AF9-44D8-BF94-73B9C2D4B03B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface INamedPipeServer
    {
        /// <summary>
        /// Initialize the pipe.
        /// </summary>
        /// <param name="pipeName"></param>
        void Initialize(string pipeName);

        /// <summary>
        /// Send data across connection
        /// </summary>
        /// <param name="msgInfo"></param>
        void SendData(string msgInfo);

        /// <summary>
        /// Start the server
        /// </summary>
        void Start();

        /// <summary>
        /// Stop the server
        /// </summary>
        void Stop();
    }
}

namespace Beltafen.Desktop.Integration.Common
{
    /// <summary>
    /// Named pipe server
    /// </summary>
    [ComVisible(true)]
    [Guid("DC58C95F-F05C-464F-8CEC-D21AEEAC58B7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INamedPipeConnectionEvent))]
    public class NamedPipeServer : INamedPipeServer
    {
        #region Private members        
        private string _pipeName;
        /// <summary>
        /// Replaced on every accepted connection, so SendData targets only the latest client.
        /// </summary>
        private NamedPipeConnection _Connection;
        private volatile bool _stopping;
        #endregion

        #region Interface events

        /// <summary>
        /// Triggered when the server successfully accepts a connection from a client
        /// </summary>
        public event ConnectionEventHandler Connected;

        /// <summary>
        /// Triggered when the client closes the connection
        /// </summary>
        public event ConnectionEventHandler Disconnected;
        /// <summary>
        /// Triggered when the client sends a message
        /// </summary>
        public event ConnectionMessageEventHandler Message;

        /// <summary>
        /// Triggered when the client sends a error message
        /// </summary>
        public event ExceptionEventHandler Error;
        #endregion

        #region Constructors and Interface methods

        public NamedPipeServer() { }

        /// <summary>
        /// Initialize the pipes
        /// </summary>
        /// <param name="name"></param>
        public void Initialize(string name = "EMS_OMS_APP_CONNECT")
        {
            // COM callers cannot rely on the default argument, so they must pass a name.
            _pipeName = name;
        }

        /// <summary>
        /// Send the data to the client
        /// </summary>
        /// <param name="msg"></param>
        public void SendData(string msg)
        {
            if (_Connection != null)
                _Connection.SendMessage(msg);
        }

        /// <summary>
        /// Start the named pipe server
        /// </summary>
        public void Start()
        {
            _stopping = false;
            // The listener blocks in WaitForConnection on a pool thread until a client connects.
            Task.Run(() => Listen(_pipeName));
            // Gives the listener 2000 ms to create the pipe before Start returns, so a client
            // connecting right after Start finds the pipe; this fixed wait does not guarantee the
            // pipe exists yet.
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Create the pipe server stream
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static System.IO.Pipes.NamedPipeServerStream CreateServer(
                string name)
        {
            // Access is limited to the current user, so a client running as another account cannot
            // open the pipe. Mono supports neither the access rule nor the Windows identity, so
            // there the pipe is created without them.
            PipeSecurity security = null;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                security = new PipeSecurity();

                SecurityIdentifier currentUser;
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    currentUser = identity.User;
                }

                var rule = new PipeAccessRule(currentUser, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow);
                security.AddAccessRule(rule);
            }

            // Allows one instance, so a second client cannot connect until this pipe is gone; byte
            // mode means message boundaries are not preserved.
            var pipeServer = new NamedPipeServerStream(name,
                PipeDirection.InOut, 1,
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous | PipeOptions.WriteThrough, 0, 0, security);
                // Blocks until a client connects; the stream is returned only once it is
                // connected.
                pipeServer.WaitForConnection();
            return pipeServer;
        }

        /// <summary>
        /// Start listening for connections on pipes
        /// </summary>
        /// <param name="_pipeName"></param>
        private void Listen(string _pipeName)
        {
            try
            {
                _Connection =
                    new NamedPipeConnection("SERVER",
                        CreateServer(_pipeName));
                _Connection.Message += OnMessage;
                _Connection.Disconnected += OnDisconnected;
                _Connection.Error += OnError;
                _Connection.Open();
                OnConnected(_Connection);
            }
            catch (Exception)
            {
                // A failed create or accept is handled like a disconnect, which calls Start again
                // and retries the listen.
                OnDisconnected();
            }
        }

        /// <summary>
        /// Callback for when client is connected
        /// </summary>
        /// <param name="connection"></param>
        private void OnConnected(NamedPipeConnection connection)
        {
            if (Connected != null)
                Connected();
        }

        /// <summary>
        /// Callback when an error is received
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
        /// Callback when client disconnects
        /// </summary>
        private void OnDisconnected()
        {
            if (Disconnected != null)
                Disconnected();

            // Restarts listening after every disconnect, except after Stop, so the server keeps
            // accepting new clients. The restart sleeps 2000 ms on the thread that raised the
            // disconnect.
            if (!_stopping)
                this.Start();
        }

        /// <summary>
        /// Stop the server, which stops and wait for the client to be alive
        /// </summary>
        public void Stop()
        {
            _stopping = true;
            if (_Connection != null)
            {
                _Connection.Close();
            }
        }

        #endregion

    }
}

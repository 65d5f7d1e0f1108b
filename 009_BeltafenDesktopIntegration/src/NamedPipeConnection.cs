using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;

namespace Beltafen.Desktop.Integration
{
    /// <summary>
    /// Event sink for COM clients; the DispIds are the wire contract and must stay stable.
    /// </summary>
    [ComVisible(true)]
    [Guid("0613C472-82F9-45E2-9CF8-4C91842A791F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INamedPipeConnectionEvent
    {
        [DispId(1001)]
        void Connected();

        [DispId(1002)]
        void Message(string msg);

        [DispId(1003)]
        void Disconnected();

        [DispId(1004)]
        void Error();
    }

    /// <summary>
    /// Not visible to COM, so COM clients receive these events only through the source interface.
    /// </summary>
    [ComVisible(false)]
    public delegate void ConnectionEventHandler();

    [ComVisible(false)]
    public delegate void ConnectionMessageEventHandler(string msg);

    /// <summary>
    /// The delegate used to handle named-pipe exception events. Not supported in COM.
    /// </summary>
    /// <param name="error">Error associated with the event.</param>
    [ComVisible(false)]
    public delegate void ExceptionEventHandler(string error);
}

namespace Beltafen.Desktop.Integration.Common
{
    /// <summary>
    /// Runs on both server and client to handle named pipe connections
    /// </summary>
    [ComVisible(true)]
    [Guid("30E4938F-4E69-4EB8-A664-377DE702DC86")]
    [ClassInterface(ClassInterfaceType.None)]
    public class NamedPipeConnection
    {
        #region Public properties

        /// <summary>
        /// Name of this pipe connection
        /// </summary>
        public string Name { get; set; }

        #endregion

        #region Private members        
        /// <summary>
        /// Owns the pipe stream; closing the manager closes the stream for both the read and write
        /// loops.
        /// </summary>
        PipeStreamManager _streamManager;
        /// <summary>
        /// Latches so that OnSucceeded raises Disconnected at most once.
        /// </summary>
        bool _notifiedSucceeded;
        readonly AutoResetEvent _writeSignal = new AutoResetEvent(false);
        readonly CancellationTokenSource _closeCts = new CancellationTokenSource();
        /// <summary>
        /// Unbounded, so if the writer stops, queued messages accumulate with no limit.
        /// </summary>
        readonly BlockingCollection<string> _MessageQueue = new BlockingCollection<string>();
        

        #endregion

        #region Internal events

        /// <summary>
        /// Triggered when a new message is received on this connection
        /// </summary>
        public event ConnectionMessageEventHandler Message;

        /// <summary>
        /// Triggered when a error occurs in communication
        /// </summary>
        public event ExceptionEventHandler Error;


        /// <summary>
        /// Triggered when the connection is disconnected
        /// </summary>
        public event ConnectionEventHandler Disconnected;
        #endregion

        #region Constructors

        /// <summary>
        /// Create a new connection with the specified name and PipeStream
        /// </summary>
        /// <param name="name">Name of connection</param>
        /// <param name="pipeStream">Pipe Stream</param>
        public NamedPipeConnection(string name, System.IO.Pipes.PipeStream pipeStream)
        {
            Name = name;
            _streamManager = new PipeStreamManager(pipeStream);
        }

        #endregion

        /// <summary>
        /// Check the connection is alive
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            return _streamManager.IsConnected();

        }


        /// <summary>
        /// Call this method, to send a string message on this available pipe through connection
        /// </summary>
        /// <param name="msg"></param>
        [ComVisible(false)]
        public void SendMessage(string msg)
        {
            // The queue alone wakes the writer through Take; the signal has no waiters in the code
            // shown.
            _MessageQueue.Add(msg);
            _writeSignal.Set();
        }


        /// <summary>
        /// Call this method to initialize the connection waiting for data
        /// </summary>
        [ComVisible(false)]
        public void Open()
        {
            // Read and write each run on their own task, and each raises Disconnected when its
            // loop ends, so subscribers may see it twice.
            Task.Run(() => ReadData()).
                ContinueWith((t) =>
                { if (Disconnected != null) Disconnected(); });
            Task.Run(() => WriteData()).
                ContinueWith((t) => { if (Disconnected != null) Disconnected(); });
        }

        /// <summary>
        /// Callback when an operation succeeded
        /// </summary>
        private void OnSucceeded()
        {
            if (_notifiedSucceeded)
                return;
            _notifiedSucceeded = true;

            if (Disconnected != null)
            {
                Disconnected();
            }
        }

        /// <summary>
        /// Callback when an error occurs
        /// </summary>
        /// <param name="error"></param>
        private void OnError(string error)
        {
            if (Error != null)
                Error(error);
        }

        /// <summary>
        /// Read data from the pipe
        /// </summary>
        private void ReadData()
        {
            // The loop rechecks the connection each pass; a read that returns zero bytes is the
            // only path that calls Close.
            while (IsConnected() && _streamManager.CanRead())
            {
                try
                {
                    // One read is at most 1024 bytes and has no framing, so a long message may
                    // arrive split and several short ones may arrive merged.
                    string message = _streamManager.ReadMessage();
                    if (message == null)
                    {
                        Close();
                        break;
                    }
                    else
                    {
                        // Handlers run on the read task, so a slow handler delays the next read.
                        if (Message != null)
                            Message(message);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Write data to pipe
        /// </summary>
        private void WriteData()
        {
            while (IsConnected() && _streamManager.CanWrite())
            {
                try
                {
                    // Take blocks until a message is queued or the connection is closed.
                    _streamManager.SendMessage(_MessageQueue.Take(_closeCts.Token));
                    // Waits until the peer has read the bytes, which keeps at most one message in
                    // flight.
                    _streamManager.WaitForPipeDrain();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Close this connection stream
        /// </summary>
        [ComVisible(false)]
        public void Close()
        {
            // Closing the stream makes the pending Read return or throw, which ends the read loop.
            _streamManager.Close();
            _writeSignal.Set();
            _closeCts.Cancel();
        }
    }
}

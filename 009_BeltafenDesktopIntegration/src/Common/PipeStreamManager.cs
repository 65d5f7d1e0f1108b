/*
 * Wraps one pipe stream with a reader and a writer that share that stream, passes reads, writes
 * and drain waits to them, and exposes connection and capability checks.
 */
using System.Collections.Concurrent;

namespace Beltafen.Desktop.Integration.Common
{
    class PipeStreamManager
    {
        System.IO.Pipes.PipeStream _pipeStream;
        readonly PipeStreamReader _pipeReader;
        readonly PipeStreamWriter _pipeWriter;

        public PipeStreamManager(System.IO.Pipes.PipeStream pipeStream)
        {
            _pipeStream = pipeStream;
            _pipeReader = new PipeStreamReader(pipeStream);
            _pipeWriter = new PipeStreamWriter(pipeStream);
        }
        
        public bool IsConnected()
        {
            return _pipeStream.IsConnected && _pipeReader.IsConnected();
        }
        public bool CanRead()
        {
            return _pipeStream.CanRead;
        }
        public bool CanWrite()
        {
            return _pipeStream.CanWrite;
        }

        public string ReadMessage()
        {
            // Returns null when the read gets no bytes, which NamedPipeConnection treats as the
            // end of the connection.
            return _pipeReader.ReadMessage();
        }

        public void SendMessage(string msg)
        {
            _pipeWriter.SendMessage(msg);
        }
        public void WaitForPipeDrain()
        {
            _pipeWriter.WaitForPipeDrain();
        }
        public void Close()
        {
            // Closing the shared stream also ends reads and writes for the reader and the writer.
            _pipeStream.Close();
        }
    }
}

/*
 * Encodes a string as UTF-8, writes it to the pipe in one write and then flushes; a null message
 * is dropped without writing.
 */
using System.Text;
using System.Collections.Concurrent;

namespace Beltafen.Desktop.Integration.Common
{
    class PipeStreamWriter
    {
        System.IO.Pipes.PipeStream _pipeStream;

        public PipeStreamWriter(System.IO.Pipes.PipeStream stream)
        {
            _pipeStream = stream;
        }

        public void SendMessage(string msg)
        {
            if (msg == null)
                return;

            byte[] data = Encoding.UTF8.GetBytes(msg); ;
            _pipeStream.Write(data, 0, data.Length);
            _pipeStream.Flush();
        }

        public void WaitForPipeDrain()
        {
            // Blocks until the other end has read all bytes written so far.
            _pipeStream.WaitForPipeDrain();
        }
    }
}

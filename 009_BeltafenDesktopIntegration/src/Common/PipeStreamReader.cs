/*
 * Reads whatever bytes one pipe read returns, up to 1024, and decodes them as UTF-8 into a string.
 */
using System.Text;
using System.Collections.Concurrent;

namespace Beltafen.Desktop.Integration.Common
{
    class PipeStreamReader
    {
        const int MSG_SIZE = 1024;
        System.IO.Pipes.PipeStream _pipeStream;
        /// <summary>
        /// The decoder keeps partial multi-byte sequences between calls, so a character split
        /// across two reads is completed on the next read.
        /// </summary>
        Decoder _decoder = Encoding.UTF8.GetDecoder();

        public PipeStreamReader(System.IO.Pipes.PipeStream stream)
        {
            _pipeStream = stream;
        }

        public bool IsConnected()
        {
            return _pipeStream.IsConnected;
        }

        public string ReadMessage()
        {
            byte[] buffer = new byte[MSG_SIZE];
            int nRead = _pipeStream.Read(buffer, 0, MSG_SIZE);
            // Zero bytes means the other end closed, and null signals this.
            if (nRead <= 0)
                return null;
            else
            {
                char[] chars = new char[_decoder.GetCharCount(buffer, 0, nRead)];
                int nChars = _decoder.GetChars(buffer, 0, nRead, chars, 0);
                return new string(chars, 0, nChars);
            }
        }
    }
}

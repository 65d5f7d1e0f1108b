// Stand-in server: one client process's connection. It reads the frames, lets talipc routing take
// its own (TalipcRouting.cs), opens a conversation for each other INITIATE through the first
// service that takes it (Program.Services), and hands every other frame to the conversation it
// names.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using MitaTia.Api.Data;

namespace StandIn
{
    /// <summary>
    /// Run reads frames until the stream ends, and a frame whose handling throws is logged and
    /// skipped. After that it drops the link from TalipcRouting, terminates its open conversations
    /// and closes the socket. Send locks each write, as advise threads also send, and ignores write
    /// errors.
    /// </summary>
    class Link
    {
        readonly TcpClient _client;
        readonly Stream _stream;
        readonly object _writeLock = new object();
        readonly Dictionary<uint, Conversation> _convs = new Dictionary<uint, Conversation>();

        public Link(TcpClient client)
        {
            _client = client;
            _client.NoDelay = true;
            _stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                Frame f;
                while ((f = Frame.Read(_stream)) != null)
                {
                    try
                    {
                        Dispatch(f);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("{0} {1}: {2}", f.Type, f.S[0], e);
                    }
                }
            }
            catch (IOException)
            {
            }
            TalipcRouting.Drop(this);
            foreach (Conversation c in _convs.Values.ToList())
                c.OnTerminate();
            _client.Close();
        }

        void Dispatch(Frame f)
        {
            Conversation c;
            if (TalipcRouting.Receive(this, f))
                return;
            if (f.Type == MsgType.Initiate)
            {
                c = Program.Services.Select(open => open(f)).FirstOrDefault(x => x != null);
                if (c != null)
                {
                    c.Attach(this, f);
                    _convs[f.Conv] = c;
                    // The client adapter's CONNECTION block: the server side is up (FID 9201).
                    var up = new Row(new Field(FieldInformation.GetFieldInformation(9201, true), FieldType.IntScalar, 1));
                    Send(new Frame(MsgType.Info, f.Conv, "CONNECTION") { Data = Conversation.Block(new[] { up }) });
                }
                Console.WriteLine("INITIATE {0}/{1} machine '{2}': {3}", f.S[1], f.S[2], f.S[0], c != null ? "accepted" : "no such service");
                Send(new Frame(MsgType.InitAck, f.Conv, f.S[1], f.S[2]) { W = { [0] = (ushort)(c != null ? 1 : 0) } });
            }
            else if (_convs.TryGetValue(f.Conv, out c))
            {
                if (f.Type == MsgType.Terminate)
                    _convs.Remove(f.Conv);
                c.Receive(f);
            }
        }

        public void Send(Frame f)
        {
            try
            {
                lock (_writeLock)
                    f.Write(_stream);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}

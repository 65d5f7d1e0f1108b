// Stand-in server: the server side of one conversation. A service (MarketData, ...) derives from
// it and answers what the client sends; whatever it does not serve is refused with a negative ack.

using System.Collections.Generic;
using System.Linq;
using MitaTia.Api.Data;

namespace StandIn
{
    /// <summary>
    /// Attach takes the INITIATE frame and sets the conversation id and the machine, service and
    /// topic from its first three strings. Receive then passes each later frame by type to the
    /// virtual handlers. A handler that is not overridden refuses with an ack that lacks the Ok
    /// bit. SendData and the acks reply under the same conversation id.
    /// </summary>
    abstract class Conversation
    {
        Link _link;
        uint _id;

        public string Machine { get; private set; }
        public string Service { get; private set; }
        public string Topic { get; private set; }

        internal void Attach(Link link, Frame init)
        {
            _link = link;
            _id = init.Conv;
            Machine = init.S[0];
            Service = init.S[1];
            Topic = init.S[2];
        }

        internal virtual void Receive(Frame f)
        {
            string item = f.S[0], format = f.S[1];
            switch (f.Type)
            {
                case MsgType.Request: OnRequest(item, format, f.W[0] != 0); break;
                case MsgType.Advise: OnAdvise(item, format); break;
                case MsgType.AdviseRequest: OnAdviseRequest(item, format); break;
                case MsgType.Unadvise: OnUnadvise(item, format); break;
                case MsgType.Poke: OnPoke(item, format, f.Data); break;
                case MsgType.Execute: OnExecute(item); break;
                case MsgType.Terminate: OnTerminate(); break;
            }
        }

        public virtual void OnRequest(string item, string format, bool paged) { SendOtherAck(item, Ack.Request); }

        public virtual void OnAdvise(string item, string format) { SendOtherAck(item, Ack.Advise); }

        public virtual void OnAdviseRequest(string item, string format) { SendOtherAck(item, Ack.AdviseRequest); }

        public virtual void OnUnadvise(string item, string format) { SendOtherAck(item, Ack.Unadvise); }

        public virtual void OnPoke(string item, string format, byte[] data) { SendOtherAck(item, Ack.Poke); }

        public virtual void OnExecute(string command) { SendExecAck(command, Ack.Execute); }

        /// <summary>
        /// The conversation has ended, from either side or by the link closing.
        /// </summary>
        public virtual void OnTerminate() { }

        public void SendData(string item, string format, bool response, bool notLastPage, byte[] data)
        {
            var f = new Frame(MsgType.Data, _id, item, format) { Data = data };
            f.W[0] = (ushort)(response ? 1 : 0);
            f.W[1] = (ushort)(notLastPage ? 1 : 0);
            _link.Send(f);
        }

        /// <summary>
        /// The rows as one binary data block.
        /// </summary>
        public static byte[] Block(IEnumerable<Row> rows)
        {
            return new DataBlock(rows.ToArray()).ConvertToBinary().GetBinaryData();
        }

        public void SendOtherAck(string item, ushort status) { _link.Send(new Frame(MsgType.OtherAck, _id, item) { W = { [0] = status } }); }

        public void SendExecAck(string command, ushort status) { _link.Send(new Frame(MsgType.ExecAck, _id, command) { W = { [0] = status } }); }
    }
}

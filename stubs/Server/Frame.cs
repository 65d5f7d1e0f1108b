// Stand-in server: one frame of the transport the native stand-ins use (stubs/native/transport.h
// describes the layout; the two must agree).

using System;
using System.IO;
using System.Text;

namespace StandIn
{
    /// <summary>
    /// Layout of one frame: a 4-byte body length, then the type, three 16-bit words, a 32-bit
    /// conversation id, six length-prefixed UTF-8 strings and a length-prefixed data block. Read
    /// gives null when the stream ends, even in the middle of a frame. Write fills in the length
    /// once the body is built.
    /// </summary>
    enum MsgType : ushort
    {
        Initiate = 1, InitAck, ExecAck, OtherAck, Advise, Execute, Poke, Request, Terminate, Unadvise, Data,
        AdviseRequest, Info, Register, Deregister
    }

    /// <summary>
    /// The acknowledgement status: bit 15 is the ack, the low bits name what is acknowledged.
    /// </summary>
    static class Ack
    {
        public const ushort Ok = 0x8000, Request = 1, Advise = 2, AdviseRequest = 3, Unadvise = 4, Poke = 5, Execute = 6;
    }

    class Frame
    {
        public const int Strings = 6;

        public MsgType Type;
        public ushort[] W = new ushort[3];
        public uint Conv;
        public string[] S = new string[Strings];
        public byte[] Data = new byte[0];

        public Frame(MsgType type, uint conv, params string[] s)
        {
            Type = type;
            Conv = conv;
            for (int i = 0; i < Strings; i++)
                S[i] = i < s.Length && s[i] != null ? s[i] : "";
        }

        /// <summary>
        /// Reads the next frame; null at the end of the stream.
        /// </summary>
        public static Frame Read(Stream stream)
        {
            byte[] size = ReadAll(stream, 4);
            if (size == null)
                return null;
            byte[] b = ReadAll(stream, BitConverter.ToInt32(size, 0));
            if (b == null)
                return null;
            var f = new Frame((MsgType)BitConverter.ToUInt16(b, 0), BitConverter.ToUInt32(b, 8));
            for (int i = 0; i < 3; i++)
                f.W[i] = BitConverter.ToUInt16(b, 2 + 2 * i);
            int at = 12;
            for (int i = 0; i < Strings; i++)
            {
                int n = BitConverter.ToInt32(b, at);
                f.S[i] = Encoding.UTF8.GetString(b, at + 4, n);
                at += 4 + n;
            }
            f.Data = new byte[BitConverter.ToInt32(b, at)];
            Array.Copy(b, at + 4, f.Data, 0, f.Data.Length);
            return f;
        }

        public void Write(Stream stream)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(0);
            w.Write((ushort)Type);
            foreach (ushort x in W)
                w.Write(x);
            w.Write(Conv);
            foreach (string s in S)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(s ?? "");
                w.Write(bytes.Length);
                w.Write(bytes);
            }
            w.Write(Data.Length);
            w.Write(Data);
            byte[] frame = body.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        static byte[] ReadAll(Stream stream, int n)
        {
            byte[] b = new byte[n];
            for (int at = 0; at < n; )
            {
                int r = stream.Read(b, at, n - at);
                if (r <= 0)
                    return null;
                at += r;
            }
            return b;
        }
    }
}

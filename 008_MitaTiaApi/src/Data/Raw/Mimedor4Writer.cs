/*
 * Builds MIMEDOR 4 binary data in a byte buffer as blocks of records of typed fields. Callers open
 * a block with WriteBlockHeader, start each record with WriteRecHeader, and write each field as
 * WriteFieldHeader followed by one value writer. Header sizes and counts are back-patched when the
 * next header or FinishBlock closes them. All cursor bookkeeping lives in one WriterState, and
 * each writer reserves space with Needs, stores at the offset, then advances with Inc by a
 * multiple of 4 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MitaTia.Api.Data.Raw
{
    /// <summary>
    /// Provides a wrapper around MIMEDOR data for easy writing. See the Mimedor4 specification
    /// for extensive information regarding the encoding scheme.
    /// </summary>
    public class Mimedor4Writer
    {

        /// <summary>
        /// offset is the next free byte. blockSize and recSize count bytes since the open block or
        /// record header, including that header. rows and fields count entries in the open block
        /// and record. The HdrOffset fields mark where to back-patch.
        /// </summary>
        private struct WriterState
        {
            public int offset;
            public int rows;
            public int fields;
            public int blockSize;
            public int recSize;
            public int blockHdrOffset;
            public int recHdrOffset;
            public bool insideRow;
            public bool insideBlock;

            /// <summary>
            /// Every write counts toward the open block. row=true also counts it toward the open
            /// record, which is why block headers pass false.
            /// </summary>
            public int Inc(int val, bool row)
            {
                offset += val;
                blockSize += val;
                if (row)
                    recSize += val;
                return offset;
            }
        }

        /// <summary>
        /// WriterState is a struct, so Push stores a copy that later writes cannot alter.
        /// </summary>
        private Stack<WriterState> m_stateStack;
        private WriterState m_state;
        private byte[] m_data;
        private int m_size;
        private Reallocator m_realloc;
        private Encoding m_encoding;

        /// <summary>
        /// Constructs a Mimedor4Writer using an internal resizable byte[] as a buffer. Uses Encoding.ASCII
        /// to write strings to the buffer.
        /// </summary>
        public Mimedor4Writer()
        {
            m_data = new byte[4096];
            m_state = new WriterState();
            m_size = 4096;
            m_realloc = DefaultRealloc;
            m_stateStack = new Stack<WriterState>();
            m_encoding = Encoding.ASCII;
        }

        /// <summary>
        /// Constructs a Mimedor4Writer using an externally provided buffer. Writes will append to this buffer
        /// if reallocation is available.
        /// </summary>
        internal Mimedor4Writer(byte[] startBlock, Reallocator realloc)
        {
            // The caller's array is the buffer until a reallocation replaces it. With a null
            // realloc, growing past its length throws in Needs.
            m_data = startBlock;
            m_state = new WriterState();
            m_size = startBlock.Length;
            m_realloc = realloc;
            m_stateStack = new Stack<WriterState>();
            m_encoding = Encoding.ASCII;
        }
        
        /// <summary>
        /// Same as Mimedor4Writer() expect instead uses the specified Encoding to write strings to the output
        /// buffer
        /// </summary>
        /// <param name="encoding">Encoding to use when writing strings to the buffer.</param>
        public Mimedor4Writer(Encoding encoding) : this()
        {
            m_encoding = encoding == null ? Encoding.ASCII : encoding;
        }

        /// <summary>
        /// Returns a copy of the modified internal buffer.
        /// </summary>
        /// <param name="len">Output length of data array</param>
        /// <returns>copy of internal modified data</returns>
        public byte[] GetData(out int len)
        {
            // Only bytes up to the current offset are copied. Headers of a block or record not yet
            // closed still lack their size and count.
            len = m_state.offset;
            byte[] temp = new byte[len];
            Array.Copy(m_data, temp, len);
            return temp;
        }

        public byte[] CopyData()
        {
            byte[] temp = new byte[m_state.offset];
            Array.Copy(m_data, temp, m_state.offset);
            return temp;
        }

        public void PushState()
        {
            // Saves the cursor only, not the buffer. PopState moves the offset back but leaves
            // bytes already written in place.
            m_stateStack.Push(m_state);
        }

        public void PopState()
        {
            m_state = m_stateStack.Pop();
        }

        /// <summary>
        /// Doubles the length until it covers requiredSize and copies the old bytes; for example,
        /// 4096 bytes needing 9000 become 16384. With null input it allocates exactly requiredSize.
        /// </summary>
        private static byte[] DefaultRealloc(byte[] input, int requiredSize, out int reallocedSize)
        {
            if (input != null)
            {
                int rSize = input.Length;
                while (rSize < requiredSize)
                    rSize *= 2;

                byte[] realloced = new byte[rSize];
                input.CopyTo(realloced, 0);
                reallocedSize = rSize;
                return realloced;
            }
            else
            {
                byte[] realloced = new byte[requiredSize];
                reallocedSize = requiredSize;
                return realloced;
            }
        }

        /// <summary>
        /// Rounds up to a multiple of 4: 5 becomes 8, 8 stays 8, and 10 becomes 12.
        /// </summary>
        private static int DwordAlign(int n)
        {
            int x = n % 4;
            if (x == 0)
                return n;
            else
                return n + (4 - x);
        }

        /// <summary>
        /// Must run before writing nSize bytes at the offset, because the Write helpers do no size
        /// check of their own. Reallocation may replace m_data.
        /// </summary>
        private void Needs(int nSize)
        {
            if (nSize + m_state.offset > m_size)
            {
                if (m_realloc != null)
                    m_data = m_realloc(m_data, nSize + m_state.offset, out m_size);
                else
                    throw new ApplicationException("Exceeded size of data buffer, cannot realloc");
            }
        }

        /// <summary>
        /// Pointer writes store the value in native byte order at any byte offset and return the
        /// byte count. None of the Write helpers advances the cursor.
        /// </summary>
        private unsafe int Write(int offset, ushort val)
        {
            fixed (byte* p = m_data)
            {
                *(ushort*)(p + offset) = val;
                return 2;
            }
        }

        private unsafe int Write(int offset, short val)
        {
            fixed (byte* p = m_data)
            {
                *(short*)(p + offset) = val;
                return 2;
            }
        }

        private unsafe int Write(int offset, uint val)
        {
            fixed (byte* p = m_data)
            {
                *(int*)(p + offset) = (int)val;
                return 4;
            }
        }

        private unsafe int Write(int offset, int val)
        {
            fixed (byte* p = m_data)
            {
                *(int*)(p + offset) = val;
                return 4;
            }
        }

        private unsafe int Write(int offset, double val)
        {
            fixed (byte* p = m_data)
            {
                *(double*)(p + offset) = val;
                return 8;
            }
        }

        private unsafe int Write(int offset, long val)
        {
            fixed (byte* p = m_data)
            {
                *(long*)(p + offset) = val;
                return 8;
            }
        }

        private unsafe int Write(int offset, byte val)
        {
            fixed (byte* p = m_data)
            {
                p[offset] = val;
                return 1;
            }
        }

        /// <summary>
        /// Writes the encoded bytes plus a zero terminator and returns length+1 (3 for "ab" in
        /// ASCII). The caller must already have reserved that space.
        /// </summary>
        private int Write(int offset, string val)
        {
            byte[] sb = m_encoding.GetBytes(val);
            Array.Copy(sb, 0, m_data, offset, sb.Length);
            m_data[offset + sb.Length] = 0;
            return sb.Length + 1;
        }

        /// <summary>
        /// Closes any open record and block by patching the size at +0 and the count at +6. The new
        /// 8-byte header gets the version at +4. blockSize is reset before Inc, so the header
        /// counts toward its own block.
        /// </summary>
        public void WriteBlockHeader(ushort version)
        {
            if (m_state.insideRow)
            {
                Write(m_state.recHdrOffset, m_state.recSize);
                Write(m_state.recHdrOffset + 6, (Int16)m_state.fields);
            }
            if (m_state.insideBlock)
            {
                Write(m_state.blockHdrOffset, m_state.blockSize);
                Write(m_state.blockHdrOffset + 6, (Int16)m_state.rows);
            }
            Needs(8);
            m_state.blockHdrOffset = m_state.offset;
            m_state.blockSize = 0;
            m_state.rows = 0;
            Write(m_state.blockHdrOffset + 4, version);
            m_state.Inc(8, false);
            m_state.insideBlock = true;
            m_state.insideRow = false;
        }

        /// <summary>
        /// Call after the last record so that the final headers get their sizes and counts. It
        /// writes no new bytes.
        /// </summary>
        public void FinishBlock()
        {
            if (m_state.insideRow)
            {
                Write(m_state.recHdrOffset, m_state.recSize);
                Write(m_state.recHdrOffset + 6, (Int16)m_state.fields);
            }
            if (m_state.insideBlock)
            {
                Write(m_state.blockHdrOffset, m_state.blockSize);
                Write(m_state.blockHdrOffset + 6, (Int16)m_state.rows);
            }
            m_state.insideRow = false;
            m_state.insideBlock = false;
        }
        
        /// <summary>
        /// Closes the previous record, then writes this record's zero-based index within the block
        /// at +4. The 8 header bytes count toward both recSize and blockSize.
        /// </summary>
        public void WriteRecHeader()
        {
            if (m_state.insideRow)
            {
                Write(m_state.recHdrOffset, m_state.recSize);
                Write(m_state.recHdrOffset + 6, (ushort)m_state.fields);
            }
            Needs(8);
            m_state.recHdrOffset = m_state.offset;
            m_state.recSize = 0;
            m_state.fields = 0;
            Write(m_state.offset + 4, (ushort)m_state.rows);
            m_state.rows++;
            m_state.insideRow = true;
            m_state.Inc(8, true);
        }

        /// <summary>
        /// Writes the type code and then the field id, 2 bytes each. The next value writer supplies
        /// the payload.
        /// </summary>
        public void WriteFieldHeader(ushort type, ushort fid)
        {
            Needs(4);
            Write(m_state.offset, type);
            Write(m_state.offset + 2, fid);
            m_state.Inc(4, true);
            m_state.fields++;
        }

        /// <summary>
        /// Layout: base code, two zero bytes, then the int value at +4, 8 bytes in all.
        /// </summary>
        public void WritePrice(ushort bc, int lval)
        {
            Needs(8);
            Write(m_state.offset, bc);
            Write(m_state.offset + 2, (Int16)0);
            Write(m_state.offset + 4, lval);
            m_state.Inc(8, true);
        }

        public void WritePrice(Price val)
        {
            WritePrice(val.Base, val.Int);
        }

        /// <summary>
        /// Layout: count, base code, two zero bytes, then one int per price. Three prices take 8 +
        /// 12 = 20 bytes.
        /// </summary>
        public void WritePriceVector(ushort bc, int[] val)
        {
            Needs(8 + 4 * val.Length);
            Write(m_state.offset, (uint)val.Length);
            Write(m_state.offset + 4, bc);
            Write(m_state.offset + 6, (Int16)0);
            for (int i = 0; i < val.Length; i++)
                Write(m_state.offset + 8 + 4 * i, val[i]);
            m_state.Inc(8 + 4 * val.Length, true);
        }

        /// <summary>
        /// The base code comes from the first nonzero base, and any later differing base throws.
        /// Bases {0, 3, 3} give 3, {3, 0} throws, and an empty array writes count 0 with base 0.
        /// </summary>
        public void WritePriceVector(Price[] val)
        {
            int[] newVal = new int[val.Length];
            ushort bc = 0;
            for (int i = 0; i < val.Length; i++)
            {
                if (bc == 0)
                    bc = val[i].Base;
                else if (val[i].Base != bc)
                    throw new System.ArgumentException("Error: prices must all have same base code");
                newVal[i] = val[i].Int;
            }
            this.WritePriceVector(bc, newVal);
        }

        public void WriteInt32(Int32 val)
        {
            Needs(4);
            Write(m_state.offset, val);
            m_state.Inc(4, true);
        }

        public void WriteInt32Vector(Int32[] val)
        {
            Needs(4 + 4 * val.Length);
            Write(m_state.offset, (uint)val.Length);
            for (int i = 0; i < val.Length; i++)
                Write(m_state.offset + 4 + 4 * i, (int)val[i]);
            m_state.Inc(4 + 4 * val.Length, true);
        }

        /// <summary>
        /// A 2-byte value padded to 4 bytes. The two padding bytes are not written here.
        /// </summary>
        public void WriteInt16(Int16 val)
        {
            Needs(4);
            Write(m_state.offset, val);
            m_state.Inc(4, true);
        }

        /// <summary>
        /// A 4-byte count plus 2 bytes per element, rounded to 4. Three elements need 10 bytes,
        /// reserved as 12.
        /// </summary>
        public void WriteInt16Vector(Int16[] val)
        {
            Needs(DwordAlign(4 + 2 * val.Length));
            Write(m_state.offset, (uint)val.Length);
            for (int i = 0; i < val.Length; i++)
                Write(m_state.offset + 4 + 2 * i, (Int16)val[i]);
            m_state.Inc(DwordAlign(4 + 2 * val.Length), true);
        }

        public void WriteInt64(Int64 val)
        {
            Needs(8);
            Write(m_state.offset, val);
            m_state.Inc(8, true);
        }

        public void WriteInt64Vector(Int64[] val)
        {
            Needs(4 + 8 * val.Length);
            Write(m_state.offset, (uint)val.Length);
            for (int i = 0; i < val.Length; i++)
                Write(m_state.offset + 4 + 8 * i, val[i]);
            m_state.Inc(4 + 8 * val.Length, true);
        }

        public void WriteDouble(double val)
        {
            Needs(8);
            Write(m_state.offset, val);
            m_state.Inc(8, true);
        }

        public void WriteDoubleVector(double[] val)
        {
            Needs(4 + 8 * val.Length);
            Write(m_state.offset, (uint)val.Length);
            for (int i = 0; i < val.Length; i++)
                Write(m_state.offset + 4 + 8 * i, val[i]);
            m_state.Inc(4 + 8 * val.Length, true);
        }

        public void WriteDateRaw(byte day, byte month, ushort year)
        {
            Needs(4);
            Write(m_state.offset, day);
            Write(m_state.offset + 1, month);
            Write(m_state.offset + 2, year);
            m_state.Inc(4, true);
        }

        public void WriteDateVector(DateTime[] val)
        {
            Needs(4 + 4 * val.Length);
            Write(m_state.offset, (uint)val.Length);
            for (int i = 0; i < val.Length; i++)
            {
                Write(m_state.offset + 4 + 4 * i, (byte)val[i].Day);
                Write(m_state.offset + 4 + 4 * i + 1, (byte)val[i].Month);
                Write(m_state.offset + 4 + 4 * i + 2, (short)val[i].Year);
            }
            m_state.Inc(4 + 4 * val.Length, true);
        }

        public void WriteTimeRaw(ushort minutes, ushort seconds)
        {
            Needs(4);
            Write(m_state.offset, minutes);
            Write(m_state.offset + 2, seconds);
            m_state.Inc(4, true);
        }

        public void WriteDate(DateTime dt)
        {
            WriteDateRaw((byte)dt.Day, (byte)dt.Month, (ushort)dt.Year);
        }

        /// <summary>
        /// Stores minutes since midnight and seconds: 13:45:30 becomes 825 and 30.
        /// </summary>
        public void WriteTime(DateTime dt)
        {
            WriteTimeRaw((ushort)(dt.Hour * 60 + dt.Minute), (ushort)dt.Second);
        }

        /// <summary>
        /// The cast truncates TotalMinutes, so 1h 2m 3s (62.05 minutes) is stored as 62 and 3.
        /// </summary>
        public void WriteTime(TimeSpan ts)
        {
            WriteTimeRaw((ushort)ts.TotalMinutes, (ushort)ts.Seconds);
        }

        public void WriteTimeVector(TimeSpan[] val)
        {
            Needs(4 + 4 * val.Length);
            Write(m_state.offset, (uint)val.Length);
            for (int i = 0; i < val.Length; i++)
            {
                Write(m_state.offset + 4 + 4 * i, (short)val[i].TotalMinutes);
                Write(m_state.offset + 4 + 4 * i + 2, (short)val[i].Seconds);
            }
            m_state.Inc(4 + 4 * val.Length, true);
        }

        /// <summary>
        /// The header holds the element count and then buflen, which starts at 1 and so counts one
        /// byte beyond the terminated strings. For {"ab", "c"} in ASCII, buflen is 6 and the field
        /// takes DwordAlign(14) = 16 bytes.
        /// </summary>
        public void WriteStringVector(string[] val)
        {
            int buflen = 1;
            foreach (string s in val)
                buflen += 1 + m_encoding.GetByteCount(s);
            Needs(DwordAlign(8 + buflen));
            Write(m_state.offset, (uint)val.Length);
            Write(m_state.offset + 4, (uint)buflen);
            // now add strings here...
            int woffset = m_state.offset + 8;
            foreach (string s in val)
            {
                woffset += Write(woffset, s);
            }
            m_state.Inc(DwordAlign(8 + buflen), true);
        }

        /// <summary>
        /// The length prefix counts the terminator. "abc" in ASCII stores 4, then 3 bytes and a
        /// zero, and advances 8.
        /// </summary>
        public void WriteString(string s)
        {
            Needs(DwordAlign(m_encoding.GetByteCount(s) + 5));
            Write(m_state.offset, (uint)(m_encoding.GetByteCount(s) + 1));
            Write(m_state.offset + 4, s);
            m_state.Inc(DwordAlign(m_encoding.GetByteCount(s) + 5), true);
        }

        /// <summary>
        /// The prefix holds the unpadded length. Five data bytes advance DwordAlign(9) = 12.
        /// </summary>
        public void WriteBlob(byte[] data)
        {
            int len = DwordAlign(data.Length + 4);
            Needs(len);
            Write(m_state.offset, (uint)data.Length);
            Array.Copy(data, 0, m_data, m_state.offset + 4, data.Length);
            m_state.Inc(len, true);
        }

        public void WriteMimedor4(byte[] data)
        {
            int len = DwordAlign(data.Length);
            Needs(len);
            Write(m_state.offset, (uint)data.Length);
            Array.Copy(data, 0, m_data, m_state.offset, data.Length);
            m_state.Inc(len, true);
        }

        /// <summary>
        /// Copies len raw bytes starting at data[offset] with no prefix, and advances by len
        /// rounded up to 4.
        /// </summary>
        public void WriteArbField(byte[] data, int offset, uint len)
        {
            Needs(DwordAlign((int)len));
            Array.Copy(data, offset, m_data, m_state.offset, (int)len);
            m_state.Inc(DwordAlign((int)len), true);
        }
    }
}

using System;
using System.Text;
using MitaTia.Api.Data.Raw;

namespace MitaTia.Api.Data.Raw
{
    /// <summary>
    /// Provides a wrapper around MIMEDOR data for easy reading. See the Mimedor4 specification
    /// for extensive information regarding the encoding scheme.
    /// </summary>
    public class Mimedor4Reader
    {
        private Byte[] data;
        private int offset;

        public Mimedor4Reader(byte[] dataBlock)
        {
            data = dataBlock;
            offset = 0;
        }

        public Mimedor4Reader(byte[] dataBlock, int noff)
        {
            data = dataBlock;
            offset = noff;
        }

        public void ReadBlockHeader(
            out uint size, out ushort version, out ushort numRecords)
        {
            size = 0;
            version = 0;
            numRecords = 0;
            if (data.Length >= 4)
                size = BitConverter.ToUInt32(data, offset);
            if (size >= 6 && data.Length >= 6)
                version = BitConverter.ToUInt16(data, offset + 4);
            if (size >= 8 && data.Length >= 8)
                numRecords = BitConverter.ToUInt16(data, offset + 6);
            offset += (int)Math.Min(size, 8);
        }

        public void ReadRecHeader(out uint size, out ushort recNum, out ushort numFields)
        {
            size = BitConverter.ToUInt32(data, offset);
            recNum = BitConverter.ToUInt16(data, offset + 4);
            numFields = BitConverter.ToUInt16(data, offset + 6);
            offset += 8;
        }

        public void ReadFieldHeader(out ushort type, out ushort fid)
        {
            type = BitConverter.ToUInt16(data, offset);
            fid = BitConverter.ToUInt16(data, offset + 2);
            offset += 4;
        }

        public int ReadPrice(out ushort bc)
        {
            ushort x = BitConverter.ToUInt16(data, offset);
            int val = BitConverter.ToInt32(data, offset + 4);
            offset += 8;
            bc = x;
            return val;
        }

        private void CheckAvailable(uint count, uint elemSize, int headerSize)
        {
            long needed = (long)headerSize + (long)count * elemSize;
            if (offset < 0 || needed > (long)data.Length - offset)
                throw new ApplicationException("Field length exceeds data block");
        }

        public int[] ReadPriceVector(out ushort bc)
        {
            uint size = BitConverter.ToUInt32(data, offset);
            ushort x = BitConverter.ToUInt16(data, offset + 4);
            CheckAvailable(size, 4, 8);
            int[] a = new int[size];
            for (uint i = 0; i < size; i++)
                a[i] = BitConverter.ToInt32(data, offset + 8 + 4 * (int)i);
            offset += 8 + 4 * (int)size;
            bc = x;
            return a;
        }

        public int ReadInt32()
        {
            int val = BitConverter.ToInt32(data, offset);
            offset += 4;
            return val;
        }

        public int[] ReadInt32Vector()
        {
            uint size = BitConverter.ToUInt32(data, offset);
            CheckAvailable(size, 4, 4);
            int[] a = new int[size];
            for (uint i = 0; i < size; i++)
                a[i] = BitConverter.ToInt32(data, offset + 4 + 4 * (int)i);
            offset += 4 + 4 * (int)size;
            return a;
        }

        public short ReadInt16()
        {
            short val = BitConverter.ToInt16(data, offset);
            offset += 4;
            return val;
        }

        public short[] ReadInt16Vector()
        {
            uint size = BitConverter.ToUInt32(data, offset);
            CheckAvailable(size, 2, 4);
            short[] a = new short[size];
            for (uint i = 0; i < size; i++)
                a[i] = BitConverter.ToInt16(data, offset + 4 + 2 * (int)i);
            offset = (int)DwordAlign(((uint)offset + 4 + 2 * size));
            return a;
        }

        public long ReadInt64()
        {
            long val = BitConverter.ToInt64(data, offset);
            offset += 8;
            return val;
        }

        public long[] ReadInt64Vector()
        {
            uint size = BitConverter.ToUInt32(data, offset);
            CheckAvailable(size, 8, 4);
            long[] a = new long[size];

            for (uint i = 0; i < size; i++)
                a[i] = BitConverter.ToInt64(data, offset + 4 + 8 * (int)i);
            offset += 4 + 8 * (int)size;
            return a;
        }

        public double ReadDouble()
        {
            double val = BitConverter.ToDouble(data, offset);
            offset += 8;
            return val;
        }

        public double[] ReadDoubleVector()
        {
            uint size = BitConverter.ToUInt32(data, offset);
            CheckAvailable(size, 8, 4);
            double[] a = new double[size];
            for (uint i = 0; i < size; i++)
                a[i] = BitConverter.ToDouble(data, offset + 4 + 8 * (int)i);
            offset += 4 + 8 * (int)size;
            return a;
        }

        public DateTime ReadDate()
        {
            byte day, month;
            ushort year;
            ReadDateRaw(out day, out month, out year);

            // We can't store dates like 0-00-01 so return a blank date instead.
            if (year == 0 || month <= 0 || day <= 0)
                return new DateTime();
            return new DateTime(year, month, day);
        }

        public void ReadDateRaw(out byte day, out byte month, out ushort year)
        {
            day = data[offset];
            month = data[offset + 1];
            year = BitConverter.ToUInt16(data, offset + 2);
            offset += 4;
        }

        public DateTime[] ReadDateVector()
        {
            uint size = BitConverter.ToUInt32(data, offset);
            CheckAvailable(size, 4, 4);
            offset += 4;

            DateTime[] a = new DateTime[size];
            for (uint i = 0; i < size; i++)
                a[i] = ReadDate();
            return a;
        }

        public TimeSpan ReadTime()
        {
            ushort minutes, seconds;
            ReadTimeRaw(out minutes, out seconds);
            return new TimeSpan(minutes / 60, minutes % 60, seconds);
        }

        public void ReadTimeRaw(out ushort minutes, out ushort seconds)
        {
            minutes = BitConverter.ToUInt16(data, offset);
            seconds = BitConverter.ToUInt16(data, offset + 2);
            offset += 4;
        }

        public TimeSpan[] ReadTimeVector()
        {
            uint size = BitConverter.ToUInt32(data, offset);
            CheckAvailable(size, 4, 4);
            offset += 4;

            TimeSpan[] a = new TimeSpan[size];
            for (uint i = 0; i < size; i++)
                a[i] = ReadTime();
            return a;
        }

        private static uint DwordAlign(uint n)
        {
            uint x = n % 4;
            if (x == 0)
                return n;
            else
                return n + (4 - x);
        }

        public string ReadString()
        {
            uint strsize = BitConverter.ToUInt32(data, offset);
            string s = Encoding.ASCII.GetString(data, offset + 4, (int)strsize - 1);
            offset += (int)DwordAlign(strsize + 4);
            return s;
        }

        public string[] ReadStringVector()
        {
            uint numstrings = BitConverter.ToUInt32(data, offset);
            uint bufSize = BitConverter.ToUInt32(data, offset + 4);
            CheckAvailable(bufSize, 1, 8);
            CheckAvailable(numstrings, 1, 8);
            string[] s = new string[numstrings];
            int i = 0;
            int start = 0;
            int stroffset = offset + 8;
            while (i < numstrings && start + stroffset < (offset + 8 + bufSize))
            {
                if (data[stroffset + start] == '\0')
                {
                    s[i] = Encoding.ASCII.GetString(data, stroffset, start);
                    i++;
                    stroffset += start + 1;
                    start = 0;
                }
                else
                    start++;
            }
            offset = (int)DwordAlign((uint)(offset + 8 + bufSize));
            return s;
        }

        public byte[] ReadBlob()
        {
            uint bloblen = BitConverter.ToUInt32(data, offset);
            CheckAvailable(bloblen, 1, 4);
            byte[] blob = new byte[bloblen];
            System.Buffer.BlockCopy(data, offset + 4, blob, 0, (int)bloblen);
            offset += (int)DwordAlign(bloblen + 4);
            return blob;
        }

        public byte[] ReadMimedor4()
        {
            uint length = BitConverter.ToUInt32(data, offset);
            CheckAvailable(length, 1, 0);
            byte[] mimedor4 = new byte[length];
            System.Buffer.BlockCopy(data, offset, mimedor4, 0, (int)length);
            offset += (int)DwordAlign(length);
            return mimedor4;
        }

        public char ReadChar()
        {
            uint size = BitConverter.ToUInt32(data, offset);

            char c = ((char)data[offset + 4]);
            offset += (int)DwordAlign(size + 4);
            return c;
        }

        private uint GetValLen(ushort fieldType)
        {
            switch (fieldType)
            {
                case RawFieldType.Blank:
                    return 0;
                case RawFieldType.Double:
                    return 8;
                case RawFieldType.Int32:
                    return 4;

                case RawFieldType.Int16:
                case RawFieldType.Error:
                    return 4;

                case RawFieldType.Price:
                    return 8;

                case RawFieldType.String:
                case RawFieldType.Blob:
                    return DwordAlign(BitConverter.ToUInt32(data, offset) + 4);

                case RawFieldType.Mimedor4:
                    return DwordAlign(BitConverter.ToUInt32(data, offset));

                case RawFieldType.Date:
                    return 4;
                case RawFieldType.Time:
                    return 4;

                case RawFieldType.Int64:
                    return 8;

                case RawFieldType.DoubleVector:
                case RawFieldType.Int64Vector:
                    return 4 + (BitConverter.ToUInt32(data, offset) * 8);

                case RawFieldType.Int32Vector:
                case RawFieldType.DateVector:
                case RawFieldType.TimeVector:
                    return 4 + (BitConverter.ToUInt32(data, offset) * 4);

                case RawFieldType.Int16Vector:
                    return DwordAlign(4 + ((BitConverter.ToUInt32(data, offset) * 2)));

                case RawFieldType.PriceVector:
                    return 4 + ((BitConverter.ToUInt32(data, offset) * 4));

                case RawFieldType.StringVector:
                case RawFieldType.BlobVector:
                    return DwordAlign(8 + BitConverter.ToUInt32(data, offset + 4));

                default:
                    throw new ApplicationException("Unknown field type");
            }
        }

        public object ReadThing(ushort fieldType)
        {
            return ReadThing(fieldType, false);
        }

        public object ReadThing(ushort fieldType, bool priceAsObject)
        {
            ushort bc;

            switch (fieldType)
            {
                case RawFieldType.Double:
                    return ReadDouble();
                case RawFieldType.Int32:
                    return ReadInt32();
                case RawFieldType.Int16:
                case RawFieldType.Error:
                    return ReadInt16();
                case RawFieldType.Int64:
                    return ReadInt64();
                case RawFieldType.Date:
                    return ReadDate();
                case RawFieldType.Blob:
                    return ReadBlob();
                case RawFieldType.Mimedor4:
                    return ReadMimedor4();
                case RawFieldType.String:
                    return ReadString();
                case RawFieldType.Time:
                    return ReadTime();
                case RawFieldType.Price:
                    int price = ReadPrice(out bc);
                    return priceAsObject ? new Price(price, bc) : (object)price;
                case RawFieldType.DateVector:
                    return ReadDateVector();
                case RawFieldType.DoubleVector:
                    return ReadDoubleVector();
                case RawFieldType.Int16Vector:
                    return ReadInt16Vector();
                case RawFieldType.Int32Vector:
                    return ReadInt32Vector();
                case RawFieldType.Int64Vector:
                    return ReadInt64Vector();
                case RawFieldType.PriceVector:
                    int[] prices = ReadPriceVector(out bc);
                    if (priceAsObject)
                    {
                        Price[] p = new Price[prices.Length];
                        for (int i = 0; i < prices.Length; i++)
                            p[i] = new Price(prices[i], bc);
                        return p;
                    }
                    return prices;
                case RawFieldType.StringVector:
                    return ReadStringVector();
                case RawFieldType.TimeVector:
                    return ReadTimeVector();
                case RawFieldType.Blank:
                    return null;
                default:
                    throw new ApplicationException(string.Format("Unknown field type {0}", fieldType));
            }
        }

        public void CopyField(ushort fid, ushort fieldType, Mimedor4Writer writer)
        {
            uint size = GetValLen(fieldType);
            writer.WriteArbField(data, offset, size);
        }
    }
}

/*
 * Exercises the binary data format end to end. A data block holding one field of every scalar and
 * vector type is converted to binary and parsed back. A block built with the low-level writer is
 * compared with a fixed byte layout and then re-parsed. Price values are checked across base
 * codes, parsing and formatting. A second class checks the embedded field table: it looks fields
 * up by name and by id and shows when unknown ones get temporary entries.
 */
using System;
using System.Linq;
using MitaTia.Api.Data;
using MitaTia.Api.Data.Raw;
using Xunit;

namespace Program.Tests.Core
{
    public class WireFormatTests
    {
        /// <summary>
        /// Passing true asks for an entry even for an id absent from the table; the field table
        /// tests show such an id getting a temporary string entry, so the test ids here resolve
        /// without being defined.
        /// </summary>
        static FieldInformation Fid(int id) { return FieldInformation.GetFieldInformation(id, true); }

        [Fact]
        public void EveryFieldTypeRoundTripsThroughTheBinaryBlock()
        {
            var date = new DateTime(2024, 3, 15);
            var time = new TimeSpan(9, 30, 5);
            var fields = new[]
            {
                new Field(Fid(64001), FieldType.DoubleScalar, 1.5),
                new Field(Fid(64002), FieldType.PriceScalar, new Price(12345, Basecode.Cents)),
                new Field(Fid(64003), FieldType.IntScalar, 42),
                new Field(Fid(64004), FieldType.LongScalar, 1L << 40),
                new Field(Fid(64005), FieldType.StringScalar, "IBM"),
                new Field(Fid(64006), FieldType.DateScalar, date),
                new Field(Fid(64007), FieldType.TimeScalar, time),
                new Field(Fid(64008), FieldType.EmptyScalar, null),
                new Field(Fid(64009), FieldType.BlobScalar, new byte[] { 1, 2, 3 }),
                new Field(Fid(64010), FieldType.ErrorScalar, FieldError.NoRecord),
                new Field(Fid(64011), FieldType.DoubleVec, new[] { 1.25, -2.5 }),
                new Field(Fid(64012), FieldType.PriceVec, new[] { new Price(100, Basecode.Cents), new Price(250, Basecode.Cents) }),
                new Field(Fid(64013), FieldType.IntVec, new[] { 7, -8, 9 }),
                new Field(Fid(64014), FieldType.StringVec, new[] { "A", "BC", "" }),
                new Field(Fid(64015), FieldType.DateVec, new[] { date, date.AddDays(1) }),
                new Field(Fid(64016), FieldType.TimeVec, new[] { time, time.Add(TimeSpan.FromMinutes(1)) }),
            };
            // The second row has a single field, so the round trip also shows that rows of
            // different lengths share one block and keep their order.
            var block = new DataBlock(new Row(fields), new Row(new Field(Fid(64005), FieldType.StringScalar, "MSFT")));

            // ConvertToBinary encodes the block and GetDataAsBlock parses it again, so every
            // assertion below reads values that went through the encoding.
            IDataBlock back = block.ConvertToBinary().GetDataAsBlock();

            Assert.Equal(2, back.Count);
            IRow r = back[0];
            Assert.Equal(fields.Length, r.Count);
            Assert.Equal(1.5, r[0].DoubleValue);
            // The price 12345 in cents comes back as 123.45, so the base code travels with the
            // integer.
            Assert.Equal(123.45m, r[1].PriceValue.DecimalValue);
            Assert.Equal(42, r[2].IntValue);
            Assert.Equal(1L << 40, r[3].LongValue);
            Assert.Equal("IBM", r[4].StringValue);
            Assert.Equal(date, r[5].DateValue);
            Assert.Equal(time, r[6].TimeValue);
            // An empty field carries no value, so only its type is checked.
            Assert.Equal(FieldType.EmptyScalar, r[7].Type);
            Assert.Equal(new byte[] { 1, 2, 3 }, r[8].BlobValue);
            Assert.Equal(FieldError.NoRecord, r[9].ErrorValue);
            Assert.Equal(new[] { 1.25, -2.5 }, r[10].DoubleVectorValue);
            Assert.Equal(new[] { 1.00m, 2.50m }, r[11].PriceVectorValue.Select(p => p.DecimalValue));
            Assert.Equal(new[] { 7, -8, 9 }, r[12].IntVectorValue);
            Assert.Equal(new[] { "A", "BC", "" }, r[13].StringVectorValue);
            Assert.Equal(new[] { date, date.AddDays(1) }, r[14].DateVectorValue);
            Assert.Equal(new[] { time, time.Add(TimeSpan.FromMinutes(1)) }, r[15].TimeVectorValue);
            // The last field still carries its id, so ids survive as well as values.
            Assert.Equal(64016, r[15].FieldInfo.ID);
            Assert.Equal("MSFT", back[1][0].StringValue);
        }

        [Fact]
        public void WriterOutputIsTheDocumentedLayout()
        {
            var w = new Mimedor4Writer();
            w.WriteBlockHeader(4);
            w.WriteRecHeader();
            w.WriteFieldHeader(2, 20);
            w.WriteInt32(7);
            w.WriteFieldHeader(5, 6);
            w.WritePrice(109, 12345);
            w.WriteFieldHeader(6, 100);
            w.WriteString("AB");
            w.FinishBlock();
            int len;
            byte[] data = w.GetData(out len);

            // Only the first 48 bytes are compared and re-parsed, which is the length of the
            // expected layout. Those same bytes then read back as the three fields that were
            // written.
            Assert.Equal("30000000040001002800000000000300020014000700000005000600" + "6D000000393000000600640003000000" + "41420000",
                BitConverter.ToString(data, 0, 48).Replace("-", ""));
            IRow row = new RawData(data.Take(48).ToArray(), DataFormat.Binary).GetDataAsBlock()[0];
            Assert.Equal(7, row[0].IntValue);
            Assert.Equal(123.45m, row[1].PriceValue.DecimalValue);
            Assert.Equal("AB", row[2].StringValue);
        }

        [Fact]
        public void PricesFollowTheirBaseCodes()
        {
            // A price is an integer plus a base code: 12345 reads as 123.45 in cents and as 1.2345
            // in ten-thousandths. The string constructor goes the other way, storing 15.50 in
            // cents as 1550.
            Assert.Equal(123.45m, new Price(12345, Basecode.Cents).DecimalValue);
            Assert.Equal(1.2345m, new Price(12345, Basecode.TenThousandths).DecimalValue);
            Assert.Equal(12.345m, Price.Parse("12.345").DecimalValue);
            // The space-separated form parses to 101.5, and text that is not a number makes
            // TryParse return false rather than throw.
            Assert.Equal(101.5m, Price.Parse("101 16").DecimalValue);
            Assert.Equal(15.5m, new Price("15.50", Basecode.Cents).DecimalValue);
            Assert.Equal(1550, new Price("15.50", Basecode.Cents).IntegerValue);
            Assert.Equal("123.45", new Price(12345, Basecode.Cents).ToString());
            Assert.True(new Price(100, Basecode.Cents) < new Price(1001, Basecode.Mills));
            Price p;
            Assert.False(Price.TryParse("abc", out p));
            Assert.Equal(0m, Price.Parse("0").DecimalValue);
        }
    }
}

namespace Program.Tests.Core
{
    /// <summary>
    /// DISP_NAME and id 1003 resolve to the same instance, so name and id lookups share one table
    /// entry.
    /// </summary>
    public class FieldTableTests
    {
        [Fact]
        public void FieldsAreFoundByNameAndByIdInTheEmbeddedTable()
        {
            FieldInformation sym = FieldInformation.GetFieldInformation("DISP_NAME", false);
            Assert.Equal(1003, sym.ID);
            Assert.Equal(FieldType.StringScalar, sym.Type);
            Assert.Same(sym, FieldInformation.GetFieldInformation(1003));
            Assert.Equal("CONNECTION_STATE", FieldInformation.GetFieldInformation(9201).Name);
            FieldInformation oms = FieldInformation.GetFieldInformation("OMS_CLIENT_TYPE", false);
            Assert.Equal(FieldType.IntScalar, oms.Type);
            Assert.False(oms.ShortInt);
        }

        [Fact]
        public void UnknownNamesAndIdsGetTemporaryEntriesOnlyWhenAskedTo()
        {
            // Without the create flag, an unknown name or id gives null. The single-argument name
            // lookup creates an entry with an id of at least 65536. An id looked up with true gets
            // the name UF plus the id, typed as a string.
            Assert.Null(FieldInformation.GetFieldInformation("NO_SUCH_FIELD_X", false));
            Assert.Null(FieldInformation.GetFieldInformation(65000));
            Assert.True(FieldInformation.GetFieldInformation("NO_SUCH_FIELD_Y").ID >= 65536);
            FieldInformation uf = FieldInformation.GetFieldInformation(65001, true);
            Assert.Equal("UF65001", uf.Name);
            Assert.Equal(FieldType.StringScalar, uf.Type);
        }
    }
}

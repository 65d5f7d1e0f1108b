/*
 * Checks how records are filled from rows. A LivequoteRecord built from a one-row block reads each
 * mapped field into its typed property and turns doubles into prices. It maps error fields to null
 * or to a minimum value, keeps unmapped fields for ToRow, and refuses a field whose type does not
 * match. The last two tests cover OptionSymbolHelper, which joins root, expiration, put or call
 * and strike into one symbol and splits it back. Splitting needs a reference date because the
 * symbol keeps only one year digit.
 */
using System;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Livequote;
using MitaTia.Api.Exceptions;
using Xunit;

namespace Program.Tests.Domain
{
    public class RecordTests
    {
        /// <summary>
        /// Index 0 gives the record for the block's only row.
        /// </summary>
        static LivequoteRecord Quote(params Field[] fields)
        {
            // A table hands each block on as DataEventArgs, one record per row.
            return new DataEventArgs<LivequoteRecord>(new DataBlock(new Row(fields)), true, "LIVEQUOTE;*;1003={'IBM'}")[0];
        }

        [Fact]
        public void ARecordIsFilledFromARowThroughItsMappedFields()
        {
            var date = new DateTime(2025, 6, 19);
            var time = new TimeSpan(15, 59, 58);
            LivequoteRecord q = Quote(
                new Field("DISP_NAME", FieldType.StringScalar, "IBM"),
                new Field("BID", FieldType.PriceScalar, new Price(15025, Basecode.Cents)),
                new Field("ACVOL_1", FieldType.IntScalar, 1500),
                new Field("YLD_MATURITY", FieldType.DoubleScalar, 4.25),
                new Field("TRD_DATE", FieldType.DateScalar, date),
                new Field("TRDTIM_1", FieldType.TimeScalar, time));

            // Each property reads the field of the same name, and the price of 15025 cents reads
            // as 150.25. ASK is absent, so its nullable property stays null.
            Assert.Equal("IBM", q.DispName);
            Assert.Equal(150.25m, q.Bid.Value.DecimalValue);
            Assert.Equal(1500, q.Acvol1);
            Assert.Equal(4.25, q.YldMaturity);
            Assert.Equal(date, q.TrdDate);
            Assert.Equal(time, q.Trdtim1);
            Assert.Null(q.Ask);
        }

        [Fact]
        public void PricesFromDoublesErrorFieldsAndUnmappedFieldsFollowTheirRules()
        {
            LivequoteRecord q = Quote(
                new Field("BID", FieldType.DoubleScalar, 12.3456),
                new Field("ASK", FieldType.DoubleScalar, 1.005),
                new Field("ACVOL_1", FieldType.ErrorScalar, FieldError.NotPermissioned),
                new Field("TRD_DATE", FieldType.ErrorScalar, FieldError.NoRecord),
                new Field("ORDER_ID", FieldType.StringScalar, "O1"));

            // A double becomes a price with three decimals and the rest dropped: 12.3456 gives
            // 12.345, not 12.346. The double for 1.005 lies just under that value, yet it still
            // comes out as 1.005.
            Assert.Equal(12.345m, q.Bid.Value.DecimalValue);
            Assert.Equal(1.005m, q.Ask.Value.DecimalValue);
            // An error field leaves the nullable volume null and sets the date to
            // DateTime.MinValue.
            Assert.Null(q.Acvol1);
            Assert.Equal(DateTime.MinValue, q.TrdDate);
            // A field the record does not map is kept and written back with the mapped ones.
            Row back = q.ToRow();
            Assert.Equal("O1", back["ORDER_ID"].StringValue);
            Assert.Equal(12.345m, back["BID"].PriceValue.DecimalValue);
        }

        [Fact]
        public void AFieldOfAnotherTypeThanItsPropertyIsRefused()
        {
            // The volume property takes an int field, so a long field throws even though its value
            // would fit.
            Assert.Throws<ToolkitException>(() => Quote(new Field("ACVOL_1", FieldType.LongScalar, 1500L)));
        }

        [Fact]
        public void AnOptionSymbolIsMadeFromItsFieldsAndReadBack()
        {
            string sym = OptionSymbolHelper.FieldsToSymbol("IBM", new DateTime(2025, 12, 19), OptionSymbolHelper.PutCall.Put, 152.5m);
            // The symbol is a plus sign, the root, a date code and the strike, separated by
            // backslashes.
            Assert.Equal("+IBM\\19X5\\152.5", sym);

            string root;
            DateTime expiration;
            OptionSymbolHelper.PutCall putOrCall;
            decimal strike;
            OptionSymbolHelper.SymbolToFields(sym, new DateTime(2025, 1, 2), out root, out expiration, out putOrCall, out strike);
            Assert.Equal("IBM", root);
            Assert.Equal(new DateTime(2025, 12, 19), expiration);
            Assert.Equal(OptionSymbolHelper.PutCall.Put, putOrCall);
            Assert.Equal(152.5m, strike);
        }

        [Fact]
        public void AnOptionSymbolYearDigitIsNeverInThePastAndABadSymbolIsRefused()
        {
            string root;
            DateTime expiration;
            OptionSymbolHelper.PutCall putOrCall;
            decimal strike;
            // With the reference in a year ending in 7, the digit 5 is read as the next year
            // ending in 5, eight years on, not the one already past.
            OptionSymbolHelper.SymbolToFields("+IBM\\19F5\\150", new DateTime(2027, 3, 1), out root, out expiration, out putOrCall, out strike);
            Assert.Equal(new DateTime(2035, 6, 19), expiration);
            Assert.Equal(OptionSymbolHelper.PutCall.Call, putOrCall);

            // A symbol without the leading plus, without a strike, or with a date code that cannot
            // be read throws ArgumentException.
            Assert.Throws<ArgumentException>(() => OptionSymbolHelper.SymbolToFields("IBM\\19F5\\150", DateTime.Today, out root, out expiration, out putOrCall, out strike));
            Assert.Throws<ArgumentException>(() => OptionSymbolHelper.SymbolToFields("+IBM\\19F5", DateTime.Today, out root, out expiration, out putOrCall, out strike));
            Assert.Throws<ArgumentException>(() => OptionSymbolHelper.SymbolToFields("+IBM\\JUN\\150", DateTime.Today, out root, out expiration, out putOrCall, out strike));
        }
    }
}

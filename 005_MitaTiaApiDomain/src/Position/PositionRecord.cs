/*
 * Typed view of one position row. The IRow constructor hands the row to the base record, and each
 * property is tagged with the field name it corresponds to. Every value is nullable, so a field
 * that is not present stays null. AggregatePosition reads the numeric fields through a helper that
 * turns null into zero.
 */
using MitaTia.Api.Application;

namespace MitaTia.Api.Domain.Position
{
    public class PositionRecord : ExtensibleRecord
    {
        public PositionRecord(MitaTia.Api.Data.IRow row) : base( row ) { }

        /// <summary>
        /// Leaves every field null. AggregatePosition uses it for slots that have not yet received
        /// data.
        /// </summary>
        public PositionRecord() { }

        [MapField("TBO_ACCOUNT_ID")]
        public int? TboAccountId { get; set; }
        [MapField("BANK")]
        public string Bank { get; set; }
        [MapField("BRANCH")]
        public string Branch { get; set; }
        [MapField("CUSTOMER")]
        public string Customer { get; set; }
        [MapField("DEPOSIT")]
        public string Deposit { get; set; }
        [MapField("CURRENCY")]
        public string Currency { get; set; }
        /// <summary>
        /// AggregatePosition accepts only 1, 2 or 3 here and uses the value as the slot index.
        /// </summary>
        [MapField("ACCT_TYPE")]
        public int? AcctType { get; set; }
        /// <summary>
        /// Forms the last part of PositionCache's aggregate key; a null value makes its lookup
        /// throw.
        /// </summary>
        [MapField("DISP_NAME")]
        public string DispName { get; set; }
        [MapField("UNDERSYM")]
        public string Undersym { get; set; }
        [MapField("RANK")]
        public int? Rank { get; set; }
        [MapField("STYP")]
        public int? Styp { get; set; }
        [MapField("AVERAGE_LONG")]
        public double? AverageLong { get; set; }
        [MapField("LONGPOS")]
        public double? Longpos { get; set; }

        /// <summary>
        /// Fields ending in 0 are what AggregatePosition.Calc counts as opening quantities and
        /// prices; the unsuffixed pairs above and below are counted as intraday.
        /// </summary>
        [MapField("AVERAGE_LONG0")]
        public double? AverageLong0 { get; set; }
        [MapField("HIST_LONG_PRC_0")]
        public double? HistLongPrc0 { get; set; }
        [MapField("LONGPOS0")]
        public double? Longpos0 { get; set; }
        [MapField("ORIG_LONGPOS0")]
        public double? OrigLongpos0 { get; set; }
        [MapField("AVERAGE_SHORT")]
        public double? AverageShort { get; set; }
        [MapField("SHORTPOS")]
        public double? Shortpos { get; set; }
        [MapField("AVERAGE_SHORT0")]
        public double? AverageShort0 { get; set; }
        [MapField("HIST_SHORT_PRC_0")]
        public double? HistShortPrc0 { get; set; }
        [MapField("SHORTPOS0")]
        public double? Shortpos0 { get; set; }
        [MapField("ORIG_SHORTPOS0")]
        public double? OrigShortpos0 { get; set; }
        [MapField("SCALPED_PROFIT")]
        public double? ScalpedProfit { get; set; }
        [MapField("MMR")]
        public double? Mmr { get; set; }
        [MapField("TABLE")]
        public string Table { get; set; }

        /// <summary>
        /// These quantity and average-price pairs feed AggregatePosition.Calc2, which multiplies
        /// each quantity by its average to get cost.
        /// </summary>
        [MapField("BOUGHT_QTY")]
        public double? BoughtQty { get; set; }
        [MapField("SOLD_QTY")]
        public double? SoldQty { get; set; }
        [MapField("SOLD_SHORT_QTY")]
        public double? SoldShortQty { get; set; }
        [MapField("BOUGHT_AVG_PRC")]
        public double? BoughtAvgPrc { get; set; }
        [MapField("SOLD_AVG_PRC")]
        public double? SoldAvgPrc { get; set; }
        [MapField("SOLD_SHORT_AVG_PRC")]
        public double? SoldShortAvgPrc { get; set; }
        [MapField("COMMISSION")]
        public double? Commission { get; set; }
        [MapField("NET_FEES")]
        public double? NetFees { get; set; }
        [MapField("HIST_SCALPED_PROFIT")]
        public double? HistScalpedProfit { get; set; }

    }
}

/*
 * Holds a batch of ticks as parallel arrays, one array per column, plus helpers that turn a
 * numeric tick type into a BidAskTrade value or a label. GetTickType and GetTickDescription take
 * an index into these arrays, checked only against the TickType array.
 */
namespace MitaTia.Api.Domain.Ticks
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class TicksRecord : ExtensibleRecord
    {
        public TicksRecord(IRow row)
            : base(row)
        {
        }

        public TicksRecord()
            : base()
        {

        }

        /// <summary>
        /// Unlike the other records, each property is an array rather than one value, and nothing
        /// here keeps the arrays the same length.
        /// </summary>
        [MapField("TRDPRC_1")]
        public Price[] TrdPrc1 { get; set; }

        [MapField("TRD_DATE")]
        public DateTime[] TrdDate { get; set; }

        [MapField("TICK_TYPE")]
        public int[] TickType { get; set; }

        [MapField("TRDXID_1")]
        public string[] TrdXid1 { get; set; }

        [MapField("TRDVOL_1")]
        public int[] TrdVol1 { get; set; }

        [MapField("TRDTIM_1")]
        public TimeSpan[] TrdTim1 { get; set; }

        [MapField("DISP_NAME")]
        public string[] DispName { get; set; }

        // Due to limitations in the TA Server, we have to use this wrapping approach rather than
        // returning the arrays themselves...also, depending on the request, not every field will
        // contain useful information, so we need a way to determine how many useful entries we
        // have
        public int Count
        {
            // A null TickType gives 0 even when other arrays hold data.
            get { return this.TickType == null ? 0 : this.TickType.Length; }
        }

        /// <summary>
        /// Folds six known codes into three outcomes: 0 and 32 become Trade, 1 and 3 Bid, and 2 and
        /// 4 Ask. Any other number, negative ones included, gives Unknown.
        /// </summary>
        public static BidAskTrade TickTypeToBidAskTrade(int val)
        {
            switch (val)
            {
                case 0:
                    return BidAskTrade.Trade;
                case 1:
                    return BidAskTrade.Bid;
                case 2:
                    return BidAskTrade.Ask;
                case 3:
                    return BidAskTrade.Bid;
                case 4:
                    return BidAskTrade.Ask;
                case 32:
                    return BidAskTrade.Trade;
                default:
                    return BidAskTrade.Unknown;
            }
        }


        /// <summary>
        /// A null array or an index outside 0..Length-1 returns Unknown instead of throwing, so a
        /// loop up to Count raises no exception.
        /// </summary>
        public BidAskTrade GetTickType(int idx)
        {
            if (this.TickType == null || idx < 0 || idx >= this.TickType.Length)
            {
                return BidAskTrade.Unknown;
            }
            return TickTypeToBidAskTrade(this.TickType[idx]);
        }
        public string GetTickDescription(int idx)
        {
            if (this.TickType == null || idx < 0 || idx >= this.TickType.Length)
            {
                return "Unknown";
            }
            // Keeps the distinctions TickTypeToBidAskTrade drops: code 1 reads Best Bid while 3
            // reads Bid, 2 reads Best Ask while 4 reads Ask, and 32 reads IRG Trade. Unknown codes
            // and bad indexes both give "Unknown".
            switch (this.TickType[idx])
            {
                case 0:
                    return "Trade";                    
                case 1:
                    return "Best Bid";
                case 2:
                    return "Best Ask";
                case 3:
                    return "Bid";
                case 4:
                    return "Ask";
                case 32:
                    return "IRG Trade";
                default:
                    return "Unknown";
            }

        }
    }

}

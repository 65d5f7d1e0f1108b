/*
 * Maps one market-maker quote row to typed properties, one for each named source field, and
 * defines the quote update type codes and the market-maker status codes that go with it. Every
 * value property is nullable. MarketMakersCache treats a null as a field not supplied in that
 * update rather than as zero.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.MarketMakers
{
    public class MarketMakersRecord : ExtensibleRecord
    {
        /// <summary>
        /// Numeric values for QuoteUpdateType. MarketMakersCache acts on Drop and names Update and
        /// Correction, and it gives the other values no special handling.
        /// </summary>
        public enum QuoteUpdateTypeT
        {
            Refresh = 1,
            Update = 2,
            Correction = 3,
            OpenRecap = 4,
            Fundamental = 5,
            Reset = 6,
            Drop = 7,
            QuoteChain = 8,
            CorpAct = 9,
            Generic = 11,
            Action = 12,
            Recovery = 13,
            Daily = 20,
            Intraday = 21,
            Error = 128,
        }

        /// <summary>'A' = DEPTH_OFFER</summary>
        public const string MMS_DEPTH_OFFER = "A";
        /// <summary>'B' = DEPTH_BID</summary>
        public const string MMS_DEPTH_BID = "B";
        /// <summary>'D' = DELETE</summary>
        public const string MMS_DELETE = "D";
        /// <summary>'F' = FAST_TRADING</summary>
        public const string MMS_FAST_TRADING = "F";
        /// <summary>'H' = DEPTH_BID_OFFER</summary>
        public const string MMS_DEPTH_BID_OFFER = "H";
        /// <summary>'I' = ORDER_IMBALANCE</summary>
        public const string MMS_ORDER_IMBALANCE = "I";
        /// <summary>'K' = QUOTE_CLOSED</summary>
        public const string MMS_QUOTE_CLOSED = "K";
        /// <summary>'L' = QUOTE_CLOSED_2</summary>
        public const string MMS_QUOTE_CLOSED_2 = "L";
        /// <summary>'N' = NON_FIRM_QUOTE</summary>
        public const string MMS_NON_FIRM_QUOTE = "N";
        /// <summary>'O' = OPENING_QUOTE</summary>
        public const string MMS_OPENING_QUOTE = "O";
        /// <summary>'R' = REGULAR_OPENING_QUOTE</summary>
        public const string MMS_REGULAR_OPENING_QUOTE = "R";
        /// <summary>' ' = REGULAR</summary>
        public const string MMS_REGULAR = " ";
        /// <summary>'X' = ORDER_INFLUX</summary>
        public const string MMS_ORDER_INFLUX = "X";
        /// <summary>'Y' = ONE_SIDED_REGULAR_QUOTE</summary>
        public const string MMS_ONE_SIDED_REGULAR_QUOTE = "Y";
        /// <summary>'Z' = NO_OPEN_RESUME</summary>
        public const string MMS_NO_OPEN_RESUME = "Z";
        /// <summary>'P' = PREFERENCED</summary>
        public const string MMS_PREFERENCED = "P";
        /// <summary>'p' = PARTIALLY_PREFERENCED</summary>
        public const string MMS_PARTIALLY_PREFERENCED = "p";
        /// <summary>'w' = BID_OR_ASK_WANTED</summary>
        public const string MMS_BID_OR_ASK_WANTED = "w";
        /// <summary>'~' = MARKET_ORDER</summary>
        public const string MMS_MARKET_ORDER = "~";

        #region ctor
        /// <summary>
        /// Passes the row to the base record constructor.
        /// </summary>
        public MarketMakersRecord(IRow row)
            : base(row)
        {
        }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public MarketMakersRecord()
        {
        }
        #endregion

        /// <summary>
        /// The cache keeps only records whose DispName equals its symbol exactly.
        /// </summary>
        [MapField("DISP_NAME")]
        public string DispName { get; set; }
        /// <summary>
        /// The cache skips records where this is null and otherwise uses it as the dictionary key
        /// for both sides.
        /// </summary>
        [MapField("MKT_MKR_ID")]
        public string MktMkrId { get; set; }
        [MapField("MKT_SOURCE")]
        public string MktSource { get; set; }
        [MapField("STYP")]
        public int? Styp { get; set; }
        /// <summary>
        /// Status text. The MMS_ constants above list the single-character values and their
        /// meanings.
        /// </summary>
        [MapField("MKT_MKR_STATUS")]
        public string MktMkrStatus { get; set; }
        [MapField("TABLE_ID")]
        public int? TableId { get; set; }
        [MapField("EXCH_NAME")]
        public string ExchName { get; set; }
        [MapField("SYMBOL_ID")]
        public int? SymbolId { get; set; }
        /// <summary>
        /// Stored as a plain int, so it can hold codes that are not members of QuoteUpdateTypeT.
        /// The cache compares it against the enum's numeric values.
        /// </summary>
        [MapField("QUOTE_UPDATE_TYPE")]
        public int? QuoteUpdateType { get; set; }
        /// <summary>
        /// Together with MktMkrAsksize, this decides whether the cache stores or removes the ask. A
        /// zero numerator, or a missing or zero size, removes it.
        /// </summary>
        [MapField("MKT_MKR_ASK")]
        public Price? MktMkrAsk { get; set; }
        [MapField("MKT_MKR_ASKSIZE")]
        public int? MktMkrAsksize { get; set; }
        /// <summary>
        /// Breaks ties between equal ask prices in the cache's sort, with the earlier time first.
        /// </summary>
        [MapField("MKT_MKR_ASK_TIME")]
        public TimeSpan? MktMkrAskTime { get; set; }
        [MapField("MKT_MKR_DISPLAY")]
        public string MktMkrDisplay { get; set; }
        [MapField("MKT_MKR_CHANGE_LAST_ASK")]
        public Price? MktMkrChangeLastAsk { get; set; }
        /// <summary>
        /// Together with MktMkrBidsize, this decides whether the cache stores or removes the bid,
        /// by the same rule as the ask.
        /// </summary>
        [MapField("MKT_MKR_BID")]
        public Price? MktMkrBid { get; set; }
        [MapField("MKT_MKR_BIDSIZE")]
        public int? MktMkrBidsize { get; set; }
        /// <summary>
        /// Breaks ties between equal bid prices in the cache's sort, with the earlier time first.
        /// </summary>
        [MapField("MKT_MKR_BID_TIME")]
        public TimeSpan? MktMkrBidTime { get; set; }
        [MapField("SYMBOL_ERROR")]
        public int? SymbolError { get; set; }
        [MapField("MKT_MKR_DATE")]
        public DateTime? MktMkrDate { get; set; }
    }
}

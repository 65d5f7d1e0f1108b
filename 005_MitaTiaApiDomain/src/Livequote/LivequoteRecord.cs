/*
 * Holds one LIVEQUOTE row as nullable typed properties, each tagged with MapField to name the
 * source field it is bound to. A record is either built empty and filled by the caller, or built
 * from an IRow through the ExtensibleRecord constructor. Only Acvol1_64 is computed here; every
 * other member is a plain auto-property. Several field codes (OPEN_PRC, HIGH_1, LOW_1, SETTLE,
 * ACVOL_1, TRDTIM_1, TRD_DATE) are shared with IntradayRecord, which holds them as arrays of bars
 * rather than single values.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Livequote
{
	/// <summary>
	/// Represents a single record from the LIVEQUOTE table.
	/// </summary>
	public class LivequoteRecord : ExtensibleRecord
	{
		/// <summary>
		/// Sets no property itself, so every nullable and string property starts as null until it
		/// is assigned.
		/// </summary>
		public LivequoteRecord()
		{

		}


		/// <summary>
		/// Constructor that populates the props from an IRow.
		/// </summary>
		/// <param name="row"></param>
		public LivequoteRecord(IRow row) : base(row)
		{

		}

		#region Props

		/// <summary>
		/// Each MapField string must match the field code exactly; the C# property name is free and
		/// in places differs from the code, so renaming a property is harmless but changing the
		/// string changes which field is bound.
		/// </summary>
		[MapField("DISP_NAME")]
		public string DispName { get; set; }
		[MapField("SYMBOL_ID")]
		public int? SymbolId { get; set; }
		[MapField("STYP")]
		public int? Styp { get; set; }
		[MapField("TRD_UNITS")]
		public string TrdUnits { get; set; }
		[MapField("EXCH_NAME")]
		public string ExchName { get; set; }
		[MapField("EXCHID")]
		public string Exchid { get; set; }
		[MapField("EXCHZONE")]
		public string Exchzone { get; set; }
		/// <summary>
		/// STARTTIME and STOPTIME are held as TimeSpan, that is a time of day with no date
		/// attached.
		/// </summary>
		[MapField("STARTTIME")]
		public TimeSpan? Starttime { get; set; }
		[MapField("STOPTIME")]
		public TimeSpan? Stoptime { get; set; }
		/// <summary>
		/// The exchange date and time arrive as two separate fields, EXCHDATE as DateTime and
		/// EXCHTIM as TimeSpan; a full timestamp needs both, and either may be null on its own.
		/// </summary>
		[MapField("EXCHDATE")]
		public DateTime? Exchdate { get; set; }
		[MapField("EXCHTIM")]
		public TimeSpan? Exchtim { get; set; }
		[MapField("SESSION")]
		public int? Session { get; set; }
		[MapField("CURRENT_SESSION")]
		public int? CurrentSession { get; set; }
		[MapField("STARTSESS2")]
		public TimeSpan? Startsess2 { get; set; }
		[MapField("TABLE_ID")]
		public int? TableId { get; set; }
		/// <summary>
		/// Five trade price slots, TRDPRC_1 to TRDPRC_5, each independently nullable.
		/// </summary>
		[MapField("TRDPRC_1")]
		public Price? Trdprc1 { get; set; }
		[MapField("TRDPRC_2")]
		public Price? Trdprc2 { get; set; }
		[MapField("TRDPRC_3")]
		public Price? Trdprc3 { get; set; }
		[MapField("TRDPRC_4")]
		public Price? Trdprc4 { get; set; }
		[MapField("TRDPRC_5")]
		public Price? Trdprc5 { get; set; }
		[MapField("NETCHNG_1")]
		public Price? Netchng1 { get; set; }
		[MapField("HIGH_1")]
		public Price? High1 { get; set; }
		[MapField("LOW_1")]
		public Price? Low1 { get; set; }
		[MapField("CURRENCY")]
		public string Currency { get; set; }
		/// <summary>
		/// Like EXCHDATE and EXCHTIM, the trade date and trade time are kept apart, so a caller
		/// joining them must handle one being null without the other.
		/// </summary>
		[MapField("TRD_DATE")]
		public DateTime? TrdDate { get; set; }
		[MapField("TRDTIM_1")]
		public TimeSpan? Trdtim1 { get; set; }
		[MapField("OPEN_PRC")]
		public Price? OpenPrc { get; set; }
		[MapField("HST_CLOSE")]
		public Price? HstClose { get; set; }
		/// <summary>
		/// Bid and ask prices pair with BIDSIZE and ASKSIZE below, with BIDEXID and ASKEXID, and
		/// with BID_TIME, ASK_TIME, BID_DATE and ASK_DATE further down; each is mapped on its own
		/// and may be null independently.
		/// </summary>
		[MapField("BID")]
		public Price? Bid { get; set; }
		[MapField("ASK")]
		public Price? Ask { get; set; }
		[MapField("BIDSIZE")]
		public int? Bidsize { get; set; }
		[MapField("ASKSIZE")]
		public int? Asksize { get; set; }
		/// <summary>
		/// Stored as a signed 32-bit int; Acvol1_64 below reads the same bits as unsigned and
		/// widens to long. For example a stored -1 becomes 4294967295 and int.MinValue
		/// (-2147483648) becomes 2147483648, while a null Acvol1 gives null.
		/// </summary>
		[MapField("ACVOL_1")]
		public int? Acvol1 { get; set; }

		/// <summary>
		/// Total volume for the day (Acvol_1 without 32-bit overflow).
		/// </summary>
		public long? Acvol1_64 => Acvol1 == null ? (long?)null : (uint)Acvol1;

		/// <summary>
		/// EARNINGS and PERATIO use Price, while some other numeric fields in this class use double
		/// or int, so the declared type must match how the field is decoded.
		/// </summary>
		[MapField("EARNINGS")]
		public Price? Earnings { get; set; }
		[MapField("PERATIO")]
		public Price? Peratio { get; set; }
		[MapField("DIVPAYDATE")]
		public DateTime? Divpaydate { get; set; }
		[MapField("EXDIVDATE")]
		public DateTime? Exdivdate { get; set; }
		[MapField("TRDXID_1")]
		public string Trdxid1 { get; set; }
		[MapField("BIDEXID")]
		public string Bidexid { get; set; }
		[MapField("ASKEXID")]
		public string Askexid { get; set; }
		[MapField("LOT_SIZE")]
		public int? LotSize { get; set; }
		[MapField("SETTLE")]
		public Price? Settle { get; set; }
		/// <summary>
		/// DIVIDEND is a Price, whereas DIVIDEND_1 further down is a DateTime and DIVIDEND_1_DATE
		/// is a DateTime too; the similar codes do not share a type.
		/// </summary>
		[MapField("DIVIDEND")]
		public Price? Dividend { get; set; }
		[MapField("NUM_MOVES")]
		public int? NumMoves { get; set; }
		[MapField("HSTCLSDATE")]
		public DateTime? Hstclsdate { get; set; }
		/// <summary>
		/// The 52-week high and low pair with HIGH52_DATE and LOW52_DATE further down.
		/// </summary>
		[MapField("HIGH_52")]
		public Price? High52 { get; set; }
		[MapField("LOW_52")]
		public Price? Low52 { get; set; }
		[MapField("ISSUE_DATE")]
		public DateTime? IssueDate { get; set; }
		[MapField("BID_TICK_1")]
		public string BidTick1 { get; set; }
		[MapField("DAYS_MAT")]
		public int? DaysMat { get; set; }
		/// <summary>
		/// YLD_MATURITY is a double rather than a Price.
		/// </summary>
		[MapField("YLD_MATURITY")]
		public double? YldMaturity { get; set; }
		[MapField("TDY_OF_CLS")]
		public Price? TdyOfCls { get; set; }
		[MapField("BUYER_ID")]
		public int? BuyerId { get; set; }
		[MapField("SELLER_ID")]
		public int? SellerId { get; set; }
		[MapField("TRDVOL_1")]
		public int? Trdvol1 { get; set; }
		[MapField("BASISVALUE")]
		public double? Basisvalue { get; set; }
		[MapField("STATUS_1")]
		public int? Status1 { get; set; }
		/// <summary>
		/// LOT_SIZE_A is a double, while LOT_SIZE above is an int; the two are separate fields.
		/// </summary>
		[MapField("LOT_SIZE_A")]
		public double? LotSizeA { get; set; }
		[MapField("SEG_TEXT")]
		public string SegText { get; set; }
		[MapField("BID_TIME")]
		public TimeSpan? BidTime { get; set; }
		[MapField("ASK_TIME")]
		public TimeSpan? AskTime { get; set; }
		[MapField("ACT_TP_1")]
		public string ActTp1 { get; set; }
		[MapField("OPEN_TIME")]
		public TimeSpan? OpenTime { get; set; }
		[MapField("HIGH_TIME")]
		public TimeSpan? HighTime { get; set; }
		[MapField("SETTLEDATE")]
		public DateTime? Settledate { get; set; }
		[MapField("LOW_TIME")]
		public TimeSpan? LowTime { get; set; }
		[MapField("HIGH52_DATE")]
		public DateTime? High52Date { get; set; }
		[MapField("LOW52_DATE")]
		public DateTime? Low52Date { get; set; }
		[MapField("IRGCOND")]
		public int? Irgcond { get; set; }
		/// <summary>
		/// PARITY99 is mapped as a Price like the other price fields.
		/// </summary>
		[MapField("PARITY99")]
		public Price? Parity99 { get; set; }
		[MapField("HST_VOL")]
		public int? HstVol { get; set; }
		[MapField("SEQNUM")]
		public int? Seqnum { get; set; }
		[MapField("RESTRICT")]
		public string Restrict { get; set; }
		[MapField("STATUS")]
		public string Status { get; set; }
		[MapField("MG_STATE")]
		public string MgState { get; set; }
		[MapField("DELAY")]
		public int? Delay { get; set; }
		[MapField("NOMINAL_CURRENCY")]
		public string NominalCurrency { get; set; }
		[MapField("ISSUERS_DOMICILE")]
		public string IssuersDomicile { get; set; }
		[MapField("ISSUERS_SECTOR")]
		public int? IssuersSector { get; set; }
		[MapField("ISSUE_PRICE")]
		public Price? IssuePrice { get; set; }
		[MapField("WARRANT_CONV_NUM")]
		public Price? WarrantConvNum { get; set; }
		[MapField("WARRANT_CONV_DENOM")]
		public Price? WarrantConvDenom { get; set; }
		[MapField("DIVIDEND_1_DATE")]
		public DateTime? Dividend1Date { get; set; }
		/// <summary>
		/// Six separate string slots, NSIN_1 to NSIN_6, plus NSIN_TRADING further down.
		/// </summary>
		[MapField("NSIN_1")]
		public string Nsin1 { get; set; }
		[MapField("NSIN_2")]
		public string Nsin2 { get; set; }
		[MapField("NSIN_3")]
		public string Nsin3 { get; set; }
		[MapField("NSIN_4")]
		public string Nsin4 { get; set; }
		[MapField("NSIN_5")]
		public string Nsin5 { get; set; }
		[MapField("NSIN_6")]
		public string Nsin6 { get; set; }
		[MapField("THEO_OPEN")]
		public Price? TheoOpen { get; set; }
		[MapField("IMBALANCE")]
		public int? Imbalance { get; set; }
		[MapField("CONTRACTS")]
		public int? Contracts { get; set; }
		[MapField("COUNTERVALUE")]
		public Price? Countervalue { get; set; }
		[MapField("OPENING_VOL")]
		public int? OpeningVol { get; set; }
		[MapField("OPENING_CONTRACTS")]
		public int? OpeningContracts { get; set; }
		[MapField("OPENING_NUMBER")]
		public int? OpeningNumber { get; set; }
		[MapField("SUSP_TIME")]
		public TimeSpan? SuspTime { get; set; }
		[MapField("MINIMUM_SIZE")]
		public int? MinimumSize { get; set; }
		[MapField("TICK_SIZE")]
		public Price? TickSize { get; set; }
		[MapField("SUBMARKET")]
		public string Submarket { get; set; }
		[MapField("OPT_VOL")]
		public int? OptVol { get; set; }
		[MapField("PUT_VOL")]
		public int? PutVol { get; set; }
		[MapField("CALL_VOL")]
		public int? CallVol { get; set; }
		/// <summary>
		/// AUCTION_PRICE, AUCTION_SIZE, AUCTION_TIME and AUCTION_END form one group; AUCTION_END
		/// sits apart after NSIN_TRADING.
		/// </summary>
		[MapField("AUCTION_PRICE")]
		public Price? AuctionPrice { get; set; }
		[MapField("AUCTION_SIZE")]
		public int? AuctionSize { get; set; }
		[MapField("AUCTION_TIME")]
		public TimeSpan? AuctionTime { get; set; }
		[MapField("NSIN_TRADING")]
		public string NsinTrading { get; set; }
		[MapField("AUCTION_END")]
		public TimeSpan? AuctionEnd { get; set; }
		[MapField("BID_TICK_2")]
		public string BidTick2 { get; set; }
		[MapField("NAS_CROSS_TYPE")]
		public string NasCrossType { get; set; }
		/// <summary>
		/// The NAS_ fields form one group, with the NYSE_ and ARCA_ fields below it; each group
		/// uses its own code prefix and may be null independently.
		/// </summary>
		[MapField("NAS_IMBALANCE")]
		public int? NasImbalance { get; set; }
		[MapField("NAS_PAIRED")]
		public int? NasPaired { get; set; }
		[MapField("NAS_REFERENCE_PRICE")]
		public Price? NasReferencePrice { get; set; }
		[MapField("NAS_FAR_IND_CLEARING")]
		public Price? NasFarIndClearing { get; set; }
		[MapField("NAS_NEAR_IND_CLEARING")]
		public Price? NasNearIndClearing { get; set; }
		[MapField("NYSE_IMBAL_TYPE")]
		public string NyseImbalType { get; set; }
		[MapField("NYSE_IMBALANCE")]
		public int? NyseImbalance { get; set; }
		[MapField("OFFICIAL_PRICE")]
		public Price? OfficialPrice { get; set; }
		[MapField("ARCA_MATCH_PRICE")]
		public Price? ArcaMatchPrice { get; set; }
		[MapField("ARCA_IMBALANCE_VOLUME")]
		public int? ArcaImbalanceVolume { get; set; }
		[MapField("ARCA_MATCH_VOLUME")]
		public int? ArcaMatchVolume { get; set; }
		[MapField("ARCA_IMBALANCE_SIG")]
		public int? ArcaImbalanceSig { get; set; }
		/// <summary>
		/// ARCA_AOT is a time of day held as TimeSpan.
		/// </summary>
		[MapField("ARCA_AOT")]
		public TimeSpan? ArcaAot { get; set; }
		[MapField("SYMBOL_DESC")]
		public string SymbolDesc { get; set; }
		[MapField("COMPANY_NAME")]
		public string CompanyName { get; set; }
		[MapField("MINMOVE")]
		public int? Minmove { get; set; }
		[MapField("MAXMOVE")]
		public int? Maxmove { get; set; }
		[MapField("CHANGE_LAST")]
		public Price? ChangeLast { get; set; }
		[MapField("COMMODITY_NAME")]
		public string CommodityName { get; set; }
		[MapField("MONEY_FLOW")]
		public int? MoneyFlow { get; set; }
		/// <summary>
		/// VWAP and SUM_PV are doubles, not Price, and VWAP_VOL is an int.
		/// </summary>
		[MapField("VWAP")]
		public double? Vwap { get; set; }
		[MapField("SUM_PV")]
		public double? SumPv { get; set; }
		[MapField("VWAP_VOL")]
		public int? VwapVol { get; set; }
		/// <summary>
		/// The SALE_CONDITION_ fields give condition, price, volume, time, exchange id and date as
		/// six independently nullable values.
		/// </summary>
		[MapField("SALE_CONDITION")]
		public int? SaleCondition { get; set; }
		[MapField("SALE_CONDITION_PRICE")]
		public Price? SaleConditionPrice { get; set; }
		[MapField("SALE_CONDITION_VOLUME")]
		public int? SaleConditionVolume { get; set; }
		[MapField("SALE_CONDITION_TIME")]
		public TimeSpan? SaleConditionTime { get; set; }
		[MapField("SALE_CONDITION_XID")]
		public string SaleConditionXid { get; set; }
		[MapField("SALE_CONDITION_DATE")]
		public DateTime? SaleConditionDate { get; set; }
		[MapField("BID_CONDITION")]
		public string BidCondition { get; set; }
		[MapField("ASK_CONDITION")]
		public string AskCondition { get; set; }
		[MapField("BID_DATE")]
		public DateTime? BidDate { get; set; }
		[MapField("ASK_DATE")]
		public DateTime? AskDate { get; set; }
		[MapField("INDICATIVE_PRICE")]
		public Price? IndicativePrice { get; set; }
		[MapField("SMALLCAP")]
		public string Smallcap { get; set; }
		[MapField("ISIN_NO")]
		public string IsinNo { get; set; }
		[MapField("SUSPENDED_INDICATOR")]
		public int? SuspendedIndicator { get; set; }
		[MapField("SESS_CLOSE_DATE")]
		public DateTime? SessCloseDate { get; set; }
		[MapField("SEDOL")]
		public string Sedol { get; set; }
		[MapField("CAT")]
		public string Cat { get; set; }
		[MapField("INTRADAY_HIGH_COUNT")]
		public int? IntradayHighCount { get; set; }
		[MapField("INTRADAY_LOW_COUNT")]
		public int? IntradayLowCount { get; set; }
		/// <summary>
		/// LRP_BID, LRP_ASK and LRP_TIME form one group.
		/// </summary>
		[MapField("LRP_BID")]
		public Price? LrpBid { get; set; }
		[MapField("LRP_ASK")]
		public Price? LrpAsk { get; set; }
		[MapField("LRP_TIME")]
		public TimeSpan? LrpTime { get; set; }
		[MapField("LATENCY_1")]
		public int? Latency1 { get; set; }
		[MapField("DIVIDEND_YIELD")]
		public Price? DividendYield { get; set; }
		[MapField("DIVIDEND_RATE")]
		public Price? DividendRate { get; set; }
		[MapField("CUSIP")]
		public string Cusip { get; set; }
		[MapField("FINANCIAL_COMMENT")]
		public string FinancialComment { get; set; }
		/// <summary>
		/// Despite its code, DIVIDEND_1 is mapped as a DateTime.
		/// </summary>
		[MapField("DIVIDEND_1")]
		public DateTime? Dividend1 { get; set; }
		[MapField("IS_ACTIVE")]
		public int? IsActive { get; set; }
		/// <summary>
		/// UTC_OFFSET is an int with no unit stated in this class.
		/// </summary>
		[MapField("UTC_OFFSET")]
		public int? UtcOffset { get; set; }
		[MapField("SECURITY_TYPE")]
		public string SecurityType { get; set; }
		[MapField("SYMBOL_ERROR")]
		public int? SymbolError { get; set; }
		/// <summary>
		/// STRIKE_PRC, EXPIR_DATE, MATUR_DATE and PUTCALLIND sit together with the root and
		/// underlying symbol fields below.
		/// </summary>
		[MapField("STRIKE_PRC")]
		public Price? StrikePrc { get; set; }
		[MapField("EXPIR_DATE")]
		public DateTime? ExpirDate { get; set; }
		[MapField("MATUR_DATE")]
		public DateTime? MaturDate { get; set; }
		[MapField("PUTCALLIND")]
		public string PutCallInd { get; set; }
		[MapField("SETTLE_CASH")]
		public Price? SettleCash { get; set; }
		[MapField("SETTLE_SIZE_1")]
		public int? SettleSize1 { get; set; }
		[MapField("TRADE_ROOT")]
		public string TradeRoot { get; set; }
		[MapField("UNDERSYM")]
		public string UnderSym { get; set; }
		[MapField("OPTION_ROOT")]
		public string OptionRoot { get; set; }
		[MapField("TICKSZTBL")]
		public string Ticksztbl { get; set; }
		/// <summary>
		/// The property name OpenInterest does not follow the OPINT_1 code, so search by the
		/// MapField string to find this field.
		/// </summary>
		[MapField("OPINT_1")]
		public int? OpenInterest { get; set; }

			#endregion
	}
}

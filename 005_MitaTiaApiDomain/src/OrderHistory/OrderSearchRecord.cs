/*
 * Holds one row of ORDERSEARCH results as typed properties, each tagged with its source column
 * name through MapField. OrderSearchTable raises its received data as DataEventArgs of this record
 * type, and the record keeps no state beyond these column values.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.OrderHistory
{
	public class OrderSearchRecord : ExtensibleRecord
	{
		#region Ca/tors

		/// <summary>
		/// Builds the record from one received row through the ExtensibleRecord base constructor.
		/// </summary>
		public OrderSearchRecord(IRow row) : base(row) { }
		
		/// <summary>
		/// Creates an empty record through the base parameterless constructor.
		/// </summary>
		public OrderSearchRecord()
			: base()
		{ }

		#endregion

		#region Properties

		[MapField("BANK")]
		public string Bank { get; set; }

		[MapField("BRANCH")]
		public string Branch { get; set; }

		[MapField("CUSTOMER")]
		public string Customer { get; set; }

		[MapField("DEPOSIT")]
		public string Deposit { get; set; }

		[MapField("ORIGINAL_TRADER_ID")]
		public string OriginalTraderId { get; set; }

		[MapField("DISP_NAME")]
		public string DispName { get; set; }

		[MapField("CURRENT_STATUS")]
		public string CurrentStatus { get; set; }

		[MapField("BUYORSELL")]
		public string Buyorsell { get; set; }

		/// <summary>
		/// PRICE, STRIKE_PRC and STOP_PRICE use the Price type, while AVG_PRICE and COMMISSION are
		/// plain doubles.
		/// </summary>
		[MapField("PRICE")]
		public Price? Price { get; set; }

		/// <summary>
		/// VOLUME, VOLUME_TRADED and ORIGINAL_VOLUME hold whole numbers, but the leaves quantity in
		/// Q_LEAVES_QTY is a double.
		/// </summary>
		[MapField("VOLUME")]
		public int? Volume { get; set; }

		[MapField("VOLUME_TRADED")]
		public int? VolumeTraded { get; set; }

		[MapField("EXIT_VEHICLE")]
		public string ExitVehicle { get; set; }

		/// <summary>
		/// NEWS_TIME and NEWS_DATE keep the time of day and the date in separate fields.
		/// </summary>
		[MapField("NEWS_TIME")]
		public TimeSpan? NewsTime { get; set; }

		[MapField("NEWS_DATE")]
		public DateTime? NewsDate { get; set; }

		/// <summary>
		/// GOOD_UNTIL and GOOD_FROM stay raw strings rather than parsed dates.
		/// </summary>
		[MapField("GOOD_UNTIL")]
		public string GoodUntil { get; set; }

		[MapField("PRICE_TYPE")]
		public string PriceType { get; set; }

		[MapField("TYPE")]
		public string Type { get; set; }

		[MapField("AVG_PRICE")]
		public double? AvgPrice { get; set; }

		[MapField("ORIGINAL_VOLUME")]
		public int? OriginalVolume { get; set; }

		[MapField("COMMISSION")]
		public double? Commission { get; set; }

		/// <summary>
		/// ORDER_DETAILS, Q_LEAVES_QTY and FILL_ID keep the column spelling as their property
		/// names.
		/// </summary>
		[MapField("ORDER_DETAILS")]
		public string ORDER_DETAILS { get; set; }

		[MapField("Q_LEAVES_QTY")]
		public double? Q_LEAVES_QTY { get; set; }

		[MapField("FILL_ID")]
		public string FILL_ID { get; set; }

		[MapField("ORIGINAL_ORDER_ID")]
		public string OriginalOrderId { get; set; }

		[MapField("REASON")]
		public string Reason { get; set; }

		[MapField("ORDER_ID")]
		public string OrderId { get; set; }

		[MapField("CURRENCY")]
		public string Currency { get; set; }

		[MapField("EXCHANGE")]
		public string Exchange { get; set; }

		[MapField("TRADER_ID")]
		public string TraderId { get; set; }

		[MapField("USER_MESSAGE")]
		public string UserMessage { get; set; }

		[MapField("LINKED_ORDER_ID")]
		public string LinkedOrderId { get; set; }

		[MapField("ORDER_TAG")]
		public string OrderTag { get; set; }

		[MapField("CLAIMED_BY_CLERK")]
		public string ClaimedByClerk { get; set; }

		[MapField("TICKET_ID")]
		public string TicketId { get; set; }

		[MapField("ACCT_TYPE")]
		public int? AcctType { get; set; }

		[MapField("STYP")]
		public int? Styp { get; set; }

		[MapField("SHORT_LOCATE_ID")]
		public string ShortLocateId { get; set; }

		[MapField("VOLUME_TYPE")]
		public string VolumeType { get; set; }

		/// <summary>
		/// TIME_STAMP stays a string, while TRD_TIME is held as a TimeSpan.
		/// </summary>
		[MapField("TIME_STAMP")]
		public string TimeStamp { get; set; }

		[MapField("TRD_TIME")]
		public TimeSpan? TrdTime { get; set; }

		[MapField("STRIKE_PRC")]
		public Price? StrikePrc { get; set; }

		[MapField("STOP_PRICE")]
		public Price? StopPrice { get; set; }

		[MapField("GOOD_FROM")]
		public string GoodFrom { get; set; }

		[MapField("PUTCALLIND")]
		public string Putcallind { get; set; }

		[MapField("REFERS_TO_ID")]
		public string RefersToId { get; set; }

		[MapField("UNDERSYM")]
		public string Undersym { get; set; }

		#endregion
	}
}

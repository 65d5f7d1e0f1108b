using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.OptionServer
{
	/// <summary>
	/// Represents a row of data returned by option greeks table.
	/// </summary>
	public class OptionServerRecord : ExtensibleRecord
	{
		#region Ca/tors

		public OptionServerRecord()
		: base() { }

		/// <summary>
		/// Each property is bound to the column named in its MapField attribute.
		/// </summary>
		public OptionServerRecord(IRow row) : base(row) { }

		#endregion // Ca/tors
		#region Properties


		[MapField("DISP_NAME")]
		public string DispName { get; set; }

		/// <summary>
		/// Option Type: 'P' for put or 'C' for Call.  Mapped to symbol on data source level.
		/// </summary>
		[MapField("PUTCALLIND")]
		public string PutCallId { get; set; }

		[MapField("STRIKE_PRC")]
		public Price? StrikePrice { get; set; }

		[MapField("TIME_TO_EXPIRATION")]
		public double? TimeToExpire { get; set; }

		/// <summary>
		/// Interest Rate.
		/// </summary>
		[MapField("RATE")]
		public double? Rate { get; set; }

		/// <summary>
		/// Dividend 1 Date.
		/// </summary>
		[MapField("DIV_DATE_1")]
		public DateTime? DividendDate1 { get; set; }

		/// <summary>
		/// Dividend 1 Amount.
		/// </summary>
		[MapField("DIV_AMOUNT_1")]
		public double? DividendAmout1 { get; set; }

		/// <summary>
		/// Dividend 2 Date.
		/// </summary>
		[MapField("DIV_DATE_2")]
		public DateTime? DividendDate2 { get; set; }

		/// <summary>
		/// Dividend 2 Amount.
		/// </summary>
		[MapField("DIV_AMOUNT_2")]
		public double? DividendAmout2 { get; set; }
		/// <summary>
		/// Dividend 3 Date.
		/// </summary>
		[MapField("DIV_DATE_3")]
		public DateTime? DividendDate3 { get; set; }

		/// <summary>
		/// Dividend 3 Amount.
		/// </summary>
		[MapField("DIV_AMOUNT_3")]
		public double? DividendAmout3 { get; set; }
		/// <summary>
		/// Dividend 4 Date.
		/// </summary>
		[MapField("DIV_DATE_4")]
		public DateTime? DividendDate4 { get; set; }

		/// <summary>
		/// Dividend 4 Amount.
		/// </summary>
		[MapField("DIV_AMOUNT_4")]
		public double? DividendAmout4 { get; set; }
		/// <summary>
		/// Dividend 5 Date.
		/// </summary>
		[MapField("DIV_DATE_5")]
		public DateTime? DividendDate5 { get; set; }

		/// <summary>
		/// Dividend 5 Amount.
		/// </summary>
		[MapField("DIV_AMOUNT_5")]
		public double? DividendAmout5 { get; set; }
		/// <summary>
		/// Dividend 6 Date.
		/// </summary>
		[MapField("DIV_DATE_6")]
		public DateTime? DividendDate6 { get; set; }

		/// <summary>
		/// Dividend 6 Amount.
		/// </summary>
		[MapField("DIV_AMOUNT_6")]
		public double? DividendAmout6 { get; set; }

		/// <summary>
		/// Option price when entered.
		/// </summary>
		[MapField("ORIGINAL_PRICE")]
		public Price? OriginalPrice { get; set; }

		/// <summary>
		/// Price of underlier when option price was entered.
		/// </summary>
		[MapField("UNDERLIER_PRICE")]
		public Price? UnderlierPrice { get; set; }


		/// <summary>
		/// Indicates the model used to calculate the greeks.
		/// </summary>
		[MapField("OPT_CALC_MODEL")]
		public int? Model { get; set; }

		/// <summary>
		/// Implied volatility.
		/// </summary>
		[MapField("IMPLIED")]
		public double? ImpliedVol { get; set; }

		/// <summary>
		/// The THEO column is exposed as Premium.
		/// </summary>
		[MapField("THEO")]
		public double? Premium { get; set; }
		[MapField("DELTA")]
		public double? Delta { get; set; }

		[MapField("VEGA")]
		public double? Vega { get; set; }

		[MapField("GAMMA")]
		public double? Gamma { get; set; }

		[MapField("THETA")]
		public double? Theta { get; set; }

		[MapField("UNDERSYM")]
		public string UnderSym { get; set; }

		[MapField("OPTION_ROOT")]
		public string OptionRoot { get; set; }

		#endregion
	}
}

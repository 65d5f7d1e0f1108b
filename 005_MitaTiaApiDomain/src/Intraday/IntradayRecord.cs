using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Intraday
{
	/// <summary>
	/// Each property holds one array with an entry per bar, and entry i in every array refers to
	/// the same bar.
	/// </summary>
	public class IntradayRecord : ExtensibleRecord
	{
		public IntradayRecord(IRow row) : base(row) { }
		public IntradayRecord() : base() { }

		/// <summary>
		/// The item count of <see cref="TrdTim1"/>.
		/// </summary>
		public int Count => TrdTim1?.Length ?? 0;

		[MapField("OPEN_PRC")]
		public Price[] OpenPrc { get; set; }

		[MapField("HIGH_1")]
		public Price[] High1 { get; set; }

		[MapField("LOW_1")]
		public Price[] Low1 { get; set; }

		[MapField("SETTLE")]
		public Price[] Settle { get; set; }

		[MapField("ACVOL_1")]
		public Int32[] AcVol1 { get; set; }

		/// <summary>
		/// Total volume for the day (Acvol_1 without 32-bit overflow).
		/// </summary>
		public long[] AcVol1_64 => Array.ConvertAll(AcVol1, val => (long)( (UInt32)val ) );

		[MapField("TRDTIM_1")]
		public TimeSpan[] TrdTim1 { get; set; }

		[MapField("TRD_DATE")]
		public DateTime[] TrdDate { get; set; }
	}
}

using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Daily
{
    /// <summary>
    /// A record from the DAILY table
    /// </summary>
    public class DailyRecord : ExtensibleRecord
    {
        /// <summary>
        /// Construct a record from a row
        /// </summary>
        /// <param name="row">The row</param>
        public DailyRecord(IRow row) : base(row) { }

        /// <summary>
        /// Construct an empty record
        /// </summary>
        public DailyRecord() { }

        /// <summary>
        /// The number of entries represented in this DailyRecord
        /// </summary>
        public int Count { get { return TrdDate != null ? TrdDate.Length : 0;} }

        /// <summary>
        /// Symbol display name
        /// </summary>
        [MapField("DISP_NAME")]
        public string DispName { get; set; }

        /// <summary>
        /// Trade Date
        /// </summary>
        [MapField("TRD_DATE")]
        public DateTime[] TrdDate { get; set; }

        /// <summary>
        /// Open Price
        /// </summary>
        [MapField("OPEN_PRC")]
        public Price[] OpenPrc { get; set; }

        /// <summary>
        /// High
        /// </summary>
        [MapField("HIGH_1")]
        public Price[] High1 { get; set; }

        /// <summary>
        /// Low
        /// </summary>
        [MapField("LOW_1")]
        public Price[] Low1 { get; set; }

        /// <summary>
        /// Settle price
        /// </summary>
        [MapField("SETTLE")]
        public Price[] Settle { get; set; }

        /// <summary>
        /// Accumulated Volume
        /// </summary>
        [MapField("ACVOL_1")]
        public int[] ACVol1 { get; set; }

        /// <summary>
        /// Same as ACVol1, but promote the underlying data to 64-bit, due to a cast error in MitaTia4 (on international exchanges w/volume > 2e9)
        /// </summary>
        public Int64[] ACVol1_64 { get { return Array.ConvertAll(ACVol1, val => (Int64)((UInt32)val)); } }
    }
}

using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.CorpAct
{
    /// <summary>
    /// CorpAct table record
    /// </summary>
    public class CorpActRecord : ExtensibleRecord
    {
        /// <summary>
        /// Construct a record from a row
        /// </summary>
        /// <param name="row">The row</param>
        public CorpActRecord(IRow row)
            : base(row)
        {
        }

        /// <summary>
        /// Construct an empty record
        /// </summary>
        public CorpActRecord()
        {
        }

        /// <summary>
        /// Symbol display name
        /// </summary>
        [MapField("DISP_NAME")]
        public string DispName { get; set; }

        /// <summary>
        /// Split Factor
        /// </summary>
        [MapField("CA_SPLIT_FACTOR")]
        public double? CaSplitFactor { get; set; }

        /// <summary>
        /// Effective Date
        /// </summary>
        [MapField("CA_EFF_DATE")]
        public DateTime? CaEffDate { get; set; }

        /// <summary>
        /// Type (group code, see manual)
        /// </summary>
        [MapField("CA_TYPE")]
        public int? CaType { get; set; }

        /// <summary>
        /// IPO Symbol
        /// </summary>
        [MapField("CA_IPO_SYMBOL")]
        public string CaIpoSymbol { get; set; }

        /// <summary>
        /// Exchanged For, Spin-Off, Plughed into
        /// </summary>
        [MapField("CA_EXCH_NAME")]
        public string CaExchName { get; set; }
    }
}

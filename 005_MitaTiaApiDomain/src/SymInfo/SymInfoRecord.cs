/*
 * Holds the symbol information columns returned by SymInfoTable: display name, three Bloomberg
 * code forms, exchange name, type number and description, each tied to its column by MapField.
 */
namespace MitaTia.Api.Domain.SymInfo
{
    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class SymInfoRecord : ExtensibleRecord
    {
        public SymInfoRecord(IRow row) : base(row)
        {
        }
        public SymInfoRecord()
        {
        }
        [MapField("DISP_NAME")]
        public string DispName { get; set; }
        [MapField("BLOOMBERG_CODE")]
        public string BloombergCode { get; set; }
        [MapField("BLOOMBERG_CODE_FULL")]
        public string BloombergCodeFull { get; set; }
        [MapField("BLOOMBERG_CODE_COMPOSITE")]
        public string BloombergCodeComposite { get; set; }
        [MapField("EXCH_NAME")]
        public string ExchName { get; set; }
        /// <summary>
        /// Styp is kept as a raw nullable int, with no mapping to named types here.
        /// </summary>
        [MapField("STYP")]
        public int? Styp { get; set; }
        [MapField("SYMBOL_DESC")]
        public string SymbolDesc { get; set; }
    }
}

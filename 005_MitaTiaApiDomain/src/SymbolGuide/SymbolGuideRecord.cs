/*
 * Holds one SymbolGuideTable result row: display and exchange names, symbol type and description,
 * country, commodity name, and identifiers from several schemes, each bound to its column by
 * MapField. It shares many column names with SymInfoRecord and SecurityRecord but is a separate
 * type, so one kind of record can't be passed where another is expected.
 */
namespace MitaTia.Api.Domain.SymbolGuide
{
    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class SymbolGuideRecord : ExtensibleRecord
    {
        public SymbolGuideRecord(IRow row)
            : base(row)
        {
        }

        public SymbolGuideRecord() : base()
        {
        }

        [MapField("DISP_NAME")]
        public string DispName { get; set; }

        [MapField("EXCH_NAME")]
        public string ExchName { get; set; }

        /// <summary>
        /// Styp is the only property that isn't a string. It is a nullable int, so an absent type
        /// reads as null rather than zero.
        /// </summary>
        [MapField("STYP")]
        public int? Styp { get; set; }

        [MapField("SYMBOL_DESC")]
        public string SymbolDesc { get; set; }

        [MapField("ISIN_NO")]
        public string IsinNo { get; set; }
                     
        [MapField("COUNTRY")]
        public string Country { get; set; }        
        [MapField("COMMODITY_NAME")]
        public string CommodityName { get; set; }

        /// <summary>
        /// The Bloomberg code comes in three column forms, plain, full and composite, each kept as
        /// its own string.
        /// </summary>
        [MapField("BLOOMBERG_CODE")]
        public string BloombergCode { get; set; }
        [MapField("BLOOMBERG_CODE_FULL")]
        public string BloombergCodeFull { get; set; }
        [MapField("BLOOMBERG_CODE_COMPOSITE")]
        public string BloombergCodeComposite { get; set; }

        [MapField("RIC_CODE")]
        public string RicCode { get; set; }

        [MapField("SEDOL")]
        public string Sedol { get; set; }

        [MapField("GICS_SECTOR")]
        public string GicsSector { get; set; }

        [MapField("GICS_INDUSTRY")]
        public string GicsIndustry { get; set; }

        [MapField("GICS_SUBINDUSTRY")]
        public string GicsSubindustry { get; set; }

        [MapField("CUSIP")]
        public string Cusip { get; set; }
    }
}

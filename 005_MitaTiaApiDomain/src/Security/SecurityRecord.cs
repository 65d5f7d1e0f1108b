/*
 * Describes the static and analytic data for one security: names and identifier codes, dividend
 * and 52-week figures, sector classifications, and a block of indicator values. Each property
 * carries a MapField attribute naming its column. SecurityTable raises OnSecurity with
 * DataEventArgs of this type. The IRow constructor hands the row to ExtensibleRecord, and the
 * parameterless one leaves every property at its default.
 */
namespace MitaTia.Api.Domain.Security
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class SecurityRecord : ExtensibleRecord
    {
        /// <summary>
        /// Nothing here reads the row; filling the properties from it is left to ExtensibleRecord.
        /// </summary>
        public SecurityRecord(IRow row)
            : base(row)
        {
        }

        /// <summary>
        /// Every value-type property here is nullable and strings default to null, so a record made
        /// this way starts with all fields null.
        /// </summary>
        public SecurityRecord()
            : base()
        {

        }

        [MapField("DISP_NAME")]
        public string DispName { get; set; }

        /// <summary>
        /// Earnings, the P/E ratio, dividend figures, 52-week extremes, the SICM figure, market cap
        /// and beta are all nullable Price. The indicator values further down use double?, so code
        /// reading both kinds has to convert between them.
        /// </summary>
        [MapField("EARNINGS")]
        public Price? Earnings { get; set; }

        [MapField("PERATIO")]
        public Price? Peratio { get; set; }

        /// <summary>
        /// DateTime? keeps an absent date distinct from DateTime.MinValue. No time zone handling
        /// happens in this class.
        /// </summary>
        [MapField("DIVPAYDATE")]
        public DateTime? Divpaydate { get; set; }

        [MapField("EXDIVDATE")]
        public DateTime? Exdivdate { get; set; }

        [MapField("DIVIDEND")]
        public Price? Dividend { get; set; }

        [MapField("HIGH_52")]
        public Price? High52 { get; set; }
        
        [MapField("LOW_52")]
        public Price? Low52 { get; set; }

        /// <summary>
        /// Identifiers from several schemes (RIC, Bloomberg plain and composite, ISIN, SEDOL,
        /// CUSIP) are separate string properties. None is checked for format or presence here.
        /// </summary>
        [MapField("RIC_CODE")]
        public string RicCode { get; set; }

        [MapField("BLOOMBERG_CODE")]
        public string BloombergCode { get; set; }

        [MapField("BLOOMBERG_CODE_COMPOSITE")]
        public string BloombergCodeComposite { get; set; }

        [MapField("HIGH52_DATE")]
        public DateTime? High52Date { get; set; }

        [MapField("LOW52_DATE")]
        public DateTime? Low52Date { get; set; }

        [MapField("ISSUERS_SECTOR_STR")]
        public string IssuersSectorStr { get; set; }

        [MapField("MG_SICM")]
        public Price? MgSicm { get; set; }

        [MapField("MKT_CAP")]
        public Price? MktCap { get; set; }

        [MapField("COMPANY_NAME")]
        public string CompanyName { get; set; }

        [MapField("PRIMARY_EXCHANGE")]
        public string PrimaryExchange { get; set; }

        /// <summary>
        /// DividendFreqN and SecurityCategory stay raw nullable ints, and this class maps them to
        /// no named values.
        /// </summary>
        [MapField("DIVIDEND_FREQ_N")]
        public int? DividendFreqN { get; set; }

        [MapField("SECURITY_CATEGORY")]
        public int? SecurityCategory { get; set; }

        [MapField("ISIN_NO")]
        public string IsinNo { get; set; }

        [MapField("SEDOL")]
        public string Sedol { get; set; }

        [MapField("DIVIDEND_YIELD")]
        public Price? DividendYield { get; set; }

        [MapField("DIVIDEND_RATE")]
        public Price? DividendRate { get; set; }

        [MapField("CUSIP")]
        public string Cusip { get; set; }

        [MapField("BETA")]
        public Price? Beta { get; set; }

        /// <summary>
        /// SplitFactor1 is a double? rather than a Price. Only the first split factor and its date
        /// are mapped.
        /// </summary>
        [MapField("SPLIT_FACTOR_1")]
        public double? SplitFactor1 { get; set; }

        [MapField("SPLIT_DATE_1")]
        public DateTime? SplitDate1 { get; set; }

        /// <summary>
        /// SharesOut is int?, so its range ends at Int32.MaxValue.
        /// </summary>
        [MapField("SHARES_OUT")]
        public int? SharesOut { get; set; }

        [MapField("GICS_SECTOR")]
        public string GicsSector { get; set; }

        [MapField("GICS_INDUSTRY")]
        public string GicsIndustry { get; set; }

        [MapField("GICS_SUBINDUSTRY")]
        public string GicsSubindustry { get; set; }

        [MapField("COUNTRY")]
        public string Country { get; set; }

        [MapField("PROC_DATE")]
        public DateTime? ProcDate { get; set; }

        /// <summary>
        /// From here on, the moving averages, RSI, Bollinger bands, ADX and DI, 15-day high and
        /// low, and volatility columns are all plain double? values. Each property is named after
        /// its column with the underscores removed.
        /// </summary>
        [MapField("CLOSE50DAVG_1D")]
        public double? Close50davg1d { get; set; }

        [MapField("CLOSE200DAVG_1D")]
        public double? Close200davg1d { get; set; }

        [MapField("RSI14D_1D")]
        public double? Rsi14d1d { get; set; }

        [MapField("VOLUME20DAVG_1D")]
        public double? Volume20davg1d { get; set; }

        [MapField("VOLUME50DAVG_1D")]
        public double? Volume50davg1d { get; set; }

        [MapField("VOLUME200DAVG_1D")]
        public double? Volume200davg1d { get; set; }

        [MapField("VOLUME5DAVG_1D")]
        public double? Volume5davg1d { get; set; }

        [MapField("VOLUME10DAVG_1D")]
        public double? Volume10davg1d { get; set; }

        [MapField("CLOSE5DAVG_1D")]
        public double? Close5davg1d { get; set; }

        [MapField("CLOSE10DAVG_1D")]
        public double? Close10davg1d { get; set; }

        [MapField("CLOSE20DAVG_1D")]
        public double? Close20davg1d { get; set; }

        [MapField("RSI9D_1D")]
        public double? Rsi9d1d { get; set; }

        [MapField("RSI25D_1D")]
        public double? Rsi25d1d { get; set; }

        [MapField("BOLLINGER_UPPER21D_1D")]
        public double? BollingerUpper21d1d { get; set; }

        [MapField("BOLLINGER_LOWER21D_1D")]
        public double? BollingerLower21d1d { get; set; }

        [MapField("ADX14D_1D")]
        public double? Adx14d1d { get; set; }

        [MapField("PLUSDI14D_1D")]
        public double? Plusdi14d1d { get; set; }

        [MapField("MINUSDI14D_1D")]
        public double? Minusdi14d1d { get; set; }

        [MapField("HIGH15DMAX_1D")]
        public double? High15dmax1d { get; set; }

        [MapField("LOW15DMIN_1D")]
        public double? Low15dmin1d { get; set; }

        [MapField("HLVOLATILITY10D_1D")]
        public double? Hlvolatility10d1d { get; set; }

    }
}

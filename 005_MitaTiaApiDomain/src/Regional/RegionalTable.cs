/*
 * Defines a regional quote record, holding per-exchange bid, ask, last trade and session values,
 * and a table that builds the regional query for one symbol across chosen exchanges. Incoming
 * blocks are raised as OnRegional events of RegionalRecord rows. Unlike QuoteChainTable, this
 * table does not override WantData, so advise requests pass through to the base unchanged.
 */
using System;
using MitaTia.Api.Application;

namespace MitaTia.Api.Domain.Regional
{
    public class RegionalRecord : ExtensibleRecord
    {
        public RegionalRecord( MitaTia.Api.Data.IRow row) : base(row) { }

        public RegionalRecord() { }


        [MapField("DISP_NAME")]
        public string DispName { get; set; }
        [MapField("TRD_UNITS")]
        public string TrdUnits { get; set; }
        [MapField("STYP")]
        public int? Styp { get; set; }
        [MapField("EXCH_NAME")]
        public string ExchName { get; set; }	

        /// <summary>
        /// Prices use the nullable Price type, times of day use TimeSpan, and dates use DateTime,
        /// so any of them can be absent.
        /// </summary>
        [MapField("REGIONAL_BID")]
        public MitaTia.Api.Data.Price? RegionalBid { get; set; }
        [MapField("REGIONAL_BID_TIME")]
        public TimeSpan? RegionalBidTime { get; set; }
        [MapField("REGIONAL_BIDEXID")]
        public string RegionalBidexid { get; set; }
        [MapField("REGIONAL_BIDSIZE")]
        public int? RegionalBidsize { get; set; }
        [MapField("REGIONAL_ASK")]
        public MitaTia.Api.Data.Price? RegionalAsk { get; set; }
        [MapField("REGIONAL_ASK_TIME")]
        public TimeSpan? RegionalAskTime { get; set; }
        [MapField("REGIONAL_ASKEXID")]
        public string RegionalAskexid { get; set; }
        [MapField("REGIONAL_ASKSIZE")]
        public int? RegionalAsksize { get; set; }

        [MapField("REGIONAL_TRDPRC_1")]
        public MitaTia.Api.Data.Price? RegionalTrdprc1 { get; set; }
        [MapField("REGIONAL_TRDTIM_1")]
        public TimeSpan? RegionalTrdtim1 { get; set; }
        [MapField("REGIONAL_TRDVOL_1")]
        public int? RegionalTrdvol1 { get; set; }
        [MapField("REGIONAL_EXCHID")]
        public string RegionalExchid { get; set; }	
        [MapField("REGIONAL_TRDXID_1")]
        public string RegionalTrdxid1 { get; set; }
        [MapField("REGIONAL_TRD_DATE")]
        public DateTime? RegionalTrdDate { get; set; }

        [MapField("REGIONAL_OPEN_PRC")]
        public MitaTia.Api.Data.Price? RegionalOpenPrc { get; set; }
        [MapField("REGIONAL_HST_CLOSE")]
        public MitaTia.Api.Data.Price? RegionalHstClose { get; set; }
        [MapField("REGIONAL_HIGH_1")]
        public MitaTia.Api.Data.Price? RegionalHigh1 { get; set; }
        [MapField("REGIONAL_LOW_1")]
        public MitaTia.Api.Data.Price? RegionalLow1 { get; set; }
        [MapField("REGIONAL_ACVOL_1")]
        public int? RegionalAcvol1 { get; set; }	
        [MapField("REGIONAL_STATUS")]
        public string RegionalStatus { get; set; }
        [MapField("REGIONAL_ASK_DATE")]
        public DateTime? RegionalAskDate { get; set; }	
        [MapField("REGIONAL_BID_DATE")]
        public DateTime? RegionalBidDate { get; set; }

        [MapField("REGIONAL_NETCHNG_1")]
        public MitaTia.Api.Data.Price? RegionalNetchng1 { get; set; }
        [MapField("REGIONAL_SALE_CONDITION")]
        public int? RegionalSaleCondition { get; set; }	
        [MapField("REGIONAL_CHANGE_LAST")]
        public MitaTia.Api.Data.Price? RegionalChangeLast { get; set; }
    }

    /// <summary>
    /// Uses the same service and topic strings as QuoteChainTable.
    /// </summary>
    public class RegionalTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<RegionalRecord>> OnRegional;

        public RegionalTable(ToolkitApp app) : base( app, "TA_SRV", "LIVEQUOTE", null) { }

        /// <summary>
        /// Output example: symbol "S", request ID 5 and exchanges "A" and "B" give
        /// REGIONAL;&lt;WhatClause&gt;;1003='S',9039=5,6074={'A','B'}. The doubled braces in the
        /// format string produce literal braces.
        /// </summary>
        public string TqlForBidAskTrade(string symbol, int? requestId, params string[] regionalExchangeIDs)
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendFormat("REGIONAL;{0};1003='{1}'", WhatClause, symbol);

            if (requestId != null) sb.AppendFormat(",9039={0}", requestId.Value);
            // Joining with "','" inside the outer quotes wraps each exchange ID in single quotes.
            // A null or empty exchange list throws after the rest has been appended, so no query
            // is returned.
            if (regionalExchangeIDs != null && regionalExchangeIDs.Length > 0)
                sb.AppendFormat(",6074={{'{0}'}}", string.Join("','", regionalExchangeIDs));
            else throw new ArgumentException("you must specify which exchanges you want", "regionalExchangeIDs");

            return sb.ToString();
        }

        protected override void RaiseOnData(string item, Data.IDataBlock block, bool isRequestData)
        {
            OnRegional.Raise(this, new DataEventArgs<RegionalRecord>(block, isRequestData, item));
        }
    }
}

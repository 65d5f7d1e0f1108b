/*
 * Defines the quote-chain record and a request-only table. The table builds the chain query for a
 * root symbol and raises OnQuoteChain with the rows of each incoming block.
 */
using System;
using MitaTia.Api.Application;

namespace MitaTia.Api.Domain.QuoteChain
{
    public class QuoteChainRecord : ExtensibleRecord
    {
        public QuoteChainRecord(MitaTia.Api.Data.IRow row) : base(row) { }

        public QuoteChainRecord() { }

        [MapField("DISP_NAME")]
        public string DispName { get; set; }
        [MapField("EXCH_NAME")]
        public string ExchName { get; set; }
        [MapField("STYP")]
        public int? Styp { get; set; }
        [MapField("SYMBOL_DESC")]
        public string SymbolDesc { get; set; }
        [MapField("TRD_UNITS")]
        public string TrdUnits { get; set; }
        [MapField("SESSION")]
        public int? Session { get; set; }
        [MapField("MINMOVE")]
        public int? Minmove { get; set; }
        [MapField("BASISVALUE")]
        public double? Basisvalue { get; set; }
        [MapField("COMMODITY_NAME")]
        public string CommodityName { get; set; }

    }

    public class QuoteChainTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<QuoteChainRecord>> OnQuoteChain;


        public QuoteChainTable(ToolkitApp app) : base(app, "TA_SRV", "LIVEQUOTE", null) { }

        /// <summary>
        /// Output example: root "X" with request ID 7 gives
        /// QUOTECHAIN;&lt;WhatClause&gt;;6050='X',9039=7. Without an ID the trailing pair is
        /// omitted. A null root throws before anything is appended.
        /// </summary>
        public string TqlForChain(string rootSymbol, int? requestID)
        {
            var sb = new System.Text.StringBuilder();

            if(rootSymbol == null) throw new ArgumentNullException("rootSymbol");
            sb.AppendFormat("QUOTECHAIN;{0};6050='{1}'", WhatClause, rootSymbol);

            if (requestID != null) sb.AppendFormat(",9039={0}", requestID);

            return sb.ToString();
        }

        /// <summary>
        /// Asking for advise throws; otherwise the call is forwarded with advise forced to false,
        /// so only one-off requests reach the base.
        /// </summary>
        public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {
            if (advise) throw new ArgumentException("Cannot advise on QuoteChain table, only requests are supported");
            base.WantData(tql, request, false, wantOnConnect, wantNow);
        }

        protected override void RaiseOnData(string item, Data.IDataBlock block, bool isRequestData)
        {
            OnQuoteChain.Raise(this, new DataEventArgs<QuoteChainRecord>(block, isRequestData, item));
        }
    }
}

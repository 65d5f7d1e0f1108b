/*
 * A market-maker quote table that passes LIVEQUOTE and a service name, TA_SRV unless one is given,
 * to its base table. It builds the query string for one or more symbols and republishes each data
 * block as typed MarketMakersRecord events.
 */
using System;
using System.Text;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.MarketMakers
{
    public class MarketMakersTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<MarketMakersRecord>> OnMarketMakers;

        public MarketMakersTable(ToolkitApp app, string machine = null, string service = "TA_SRV")
            : base(app, service, "LIVEQUOTE", machine)
        {
        }


        public string TqlForQuotes(string symbol, int? requestId, params string[] marketSource)
        {
            return TqlForQuotes(new[] { symbol }, requestId, marketSource);
        }


        /// <summary>
        /// Symbols and sources are each joined with "','" inside {'...'}, and the request id clause
        /// is added only when an id is given. For symbol ABC, no id and sources X and Y, the result
        /// is MARKETMAKERS;&lt;WhatClause&gt;;1003={'ABC'},1213={'X','Y'}.
        /// </summary>
        public string TqlForQuotes(string[] symbols, int? requestId, params string[] marketSource)
        {
            StringBuilder rc = new StringBuilder();
            rc.AppendFormat("MARKETMAKERS;{0};1003={{'{1}'}}", WhatClause, string.Join("','", symbols));
            if (requestId.HasValue) rc.AppendFormat(",9039={0}", requestId.Value);
            if( marketSource != null && marketSource.Length > 0 ) rc.AppendFormat(",1213={{'{0}'}}", string.Join("','", marketSource));
            return rc.ToString();
        }


        /// <summary>
        /// Wraps the block without reading it. Listeners enumerate the event args to get the
        /// records, as MarketMakersCache does.
        /// </summary>
        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            OnMarketMakers.Raise(this, new DataEventArgs<MarketMakersRecord>(block, isRequestData, item));
        }
    }
}

/*
 * Wraps the LIVEQUOTE table of the shared MimedorTable base: raw blocks are raised as typed
 * LivequoteRecord events, and request strings for one or more symbols are built, optionally tagged
 * with a request id and exchange list.
 */
using MitaTia.Api.Data;
using System;
using System.Text;

namespace MitaTia.Api.Domain.Livequote
{
    public class LiveQuoteTable : MimedorTable
    {
        public LiveQuoteTable(MitaTia.Api.Application.ToolkitApp app, string machine = null, string service = "TA_SRV")
            : base(app, service, "LIVEQUOTE", machine)
        {
        }

        public event EventHandler<DataEventArgs<LivequoteRecord>> OnData;

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            OnData.Raise(this, new DataEventArgs<LivequoteRecord>(block, isRequestData, item));
        }

        public string TqlForBidAskTrade(string symbol, int? requestId = null, params string[] regionalExchangeIDs)
        {
            return TqlForBidAskTrade(new[] { symbol }, requestId, regionalExchangeIDs);
        }

        public string TqlForBidAskTrade(string[] symbols, int? requestId, params string[] regionalExchangeIDs)
        {
            var tql = new StringBuilder();
            // For example, {"A","B"} with no id gives "LIVEQUOTE;<WhatClause>;1003={'A','B'}"; the
            // doubled braces produce literal braces.
            tql.AppendFormat("{0};{1};{2}={{'{3}'}}", "LIVEQUOTE", WhatClause, 1003, string.Join("','", symbols));
            if (requestId.HasValue)
            {
                // The request id, when given, is appended as field 9039.
                tql.AppendFormat(",9039={0}", requestId.Value);
            }
            if (regionalExchangeIDs != null && regionalExchangeIDs.Length > 0)
            {
                tql.AppendFormat(",6074={{'{0}'}}", string.Join("','", regionalExchangeIDs));
            }
            return tql.ToString();
        }
    }
}

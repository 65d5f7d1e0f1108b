using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.CorpAct
{
    /// <summary>
    /// Request-only access to table CORPACT
    /// </summary>
    /// <remarks>
    /// This table does not support changes or advises, all requests need to be renewed with
    /// the method <see cref="MimedorTable.WantData"/>
    /// </remarks>
    public class CorpActTable : MimedorTable
    {
        /// <summary>
        /// Eventhandler to receive updated data from this table.
        /// </summary>
        /// <remarks>
        /// The events can contain multipe ETB records, which is the most convenient in terms of corporate actions.
        /// </remarks>
        public event EventHandler<DataEventArgs<CorpActRecord>> OnCorpAct;

        /// <summary>
        /// Construct a CorpAct table
        /// </summary>
        /// <param name="app">The Toolkit application context</param>
        public CorpActTable(ToolkitApp app)
            : base(app, "TA_SRV", "LIVEQUOTE", null)
        {
        }

        /// <summary>
        /// Rejects any advise on this table and passes the request on with advise forced to false,
        /// so the base table never subscribes for updates here. A caller who wants fresh corporate
        /// actions must request again.
        /// </summary>
        public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {
            // Throwing, rather than quietly clearing the flag, tells the caller at once that an
            // advise subscription will not be made.
            if (advise)
            {
                throw new ArgumentException("Cannot advise on CorpAct table, only requests are supported");
            }
            base.WantData(tql, request, false, wantOnConnect, wantNow);
        }

        /// <summary>
        /// Construct a TQL string for corporate actions searches
        /// </summary>
        /// <param name="symbol">The symbol to search restuls for</param>
        /// <returns>TQL string</returns>
        public string TqlForCorporateActions(string symbol)
        {
            // Builds the query "CORPACT;<what clause>;1003='<symbol>'" with the symbol in single
            // quotes. The symbol is inserted as given, so a quote inside it would end the value
            // early.
            return string.Format("CORPACT;{0};1003='{1}'", WhatClause, symbol);
        }

        /// <summary>
        /// Raise OnCorpAct event handlers
        /// </summary>
        /// <param name="item">Item (the tql string)</param>
        /// <param name="block">The data block to parse for CorpActRecords</param>
        /// <param name="isRequestData">True if results result from a request, false if items are updates (never true)</param>
        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            // Every block from this table is raised as CorpActRecord data. The handler gets the
            // tql item back, so it can match the result to the request that asked for it.
            OnCorpAct.Raise(this, new DataEventArgs<CorpActRecord>(block, isRequestData, item));
        }
    }
}

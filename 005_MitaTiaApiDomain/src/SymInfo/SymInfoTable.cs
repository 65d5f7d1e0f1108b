/*
 * Request-only wrapper over the LIVEQUOTE table on TA_SRV. It builds SYMINFO queries for one
 * symbol and raises OnSymInfo with each reply block typed as SymInfoRecord. It shares service and
 * table with SecurityTable and differs only in the query prefix and the event.
 */
namespace MitaTia.Api.Domain.SymInfo
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class SymInfoTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<SymInfoRecord>> OnSymInfo;

        public SymInfoTable(ToolkitApp app)
            : base(app, "TA_SRV", "LIVEQUOTE", null)
        {
        }

        /// <summary>
        /// Advise calls throw ArgumentException, so no subscription can be opened through this
        /// table. The other flags pass through as given.
        /// </summary>
        public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {
            if (advise)
            {
                throw new ArgumentException("Cannot advise on SymInfo table, only requests are supported");
            }

            base.WantData(tql, request, false, wantOnConnect, wantNow);
        }


        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnSymInfo.Raise(this, new DataEventArgs<SymInfoRecord>(block, isRequestData, item));
        }

        public string TqlForStaticData(string symbol)
        {
            // Same shape as SecurityTable's static query, but prefixed SYMINFO and with a space
            // after the quoted symbol.
            return string.Format("SYMINFO;{0};1003='{1}' ", this.WhatClause, symbol);
        }
    }
}

/*
 * Looks up securities in the LIVEQUOTE table on TA_SRV through SYMBOLGUIDE queries keyed by
 * company name, ISIN, RIC, CUSIP, SEDOL or Bloomberg code. Each Tql method only returns a string.
 * The caller passes it to WantData as a request, and matching rows come back through RaiseOnData
 * as OnSymbolGuide events typed as SymbolGuideRecord. Advise subscriptions are refused.
 */
namespace MitaTia.Api.Domain.SymbolGuide
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class SymbolGuideTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<SymbolGuideRecord>> OnSymbolGuide;

        public SymbolGuideTable(ToolkitApp app)
            : base(app, "TA_SRV", "LIVEQUOTE", null)
        {
        }

        /// <summary>
        /// Throws ArgumentException whenever advise is true, before anything reaches the base
        /// class, so callers must pass advise as false.
        /// </summary>
        public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {
            if (advise)
            {
                throw new ArgumentException("Cannot advise on SymbolGuide table, only requests are supported");
            }

            base.WantData(tql, request, false, wantOnConnect, wantNow);
        }

        /// <summary>
        /// This method is called when data is received from the Ticker Plant in this Table.<br />
        /// </summary>
        /// <param name="item">The data for this item is received</param>
        /// <param name="block">This object contains the data, which is returned by the Ticker Plant</param>
        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnSymbolGuide.Raise(this, new DataEventArgs<SymbolGuideRecord>(block, isRequestData, item));
        }
        /// <summary>
        /// Each builder uses the base WhatClause field list and quotes its single argument after a
        /// filter field number. For example, name X gives SYMBOLGUIDE;&lt;fields&gt;;6002='X'
        /// followed by a space.
        /// </summary>
        public string TqlForSymbolDataFromCompany(string name)
        {
            return string.Format("SYMBOLGUIDE;{0};6002='{1}' ", this.WhatClause, name);
        }
        /// <summary>
        /// ISIN lookups filter on field 6335 instead of the company-name field.
        /// </summary>
        public string TqlForSymbolDataFromIsin(string isin)
        {
            return string.Format("SYMBOLGUIDE;{0};6335='{1}' ", this.WhatClause, isin);
        }
        public string TqlForSymbolDataFromRic(string ric)
        {
            return string.Format("SYMBOLGUIDE;{0};10033='{1}' ", this.WhatClause, ric);
        }
        /// <summary>
        /// CUSIP lookups filter on field 7012.
        /// </summary>
        public string TqlForSymbolDataFromCusip(string cusip)
        {
            return string.Format("SYMBOLGUIDE;{0};7012='{1}' ", this.WhatClause, cusip);
        }
        public string TqlForSymbolDataFromSedol(string sedol)
        {
            return string.Format("SYMBOLGUIDE;{0};10033='{1}' ", this.WhatClause, sedol);
        }
        public string TqlForSymbolDataFromBbg(string bbg)
        {
            return string.Format("SYMBOLGUIDE;{0};10033='{1}' ", this.WhatClause, bbg);
        }

    }
}

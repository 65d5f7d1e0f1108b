/*
 * Gives request-only access to the LIVEQUOTE table on the TA_SRV service for static security data,
 * raising OnSecurity for each reply block. The optional machine argument is passed to the base
 * table unchanged.
 */
namespace MitaTia.Api.Domain.Security
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class SecurityTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<SecurityRecord>> OnSecurity;

        public SecurityTable(ToolkitApp app, string machine = null) :
            base(app, "TA_SRV", "LIVEQUOTE", machine)
        {

        }

        /// <summary>
        /// Any call with advise set throws ArgumentException, so only one-off requests reach the
        /// base class, and the base always receives advise as false.
        /// </summary>
        public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {
            if (advise)
            {
                throw new ArgumentException("Cannot advise on Security table, only requests are supported");
            }

            base.WantData(tql, request, false, wantOnConnect, wantNow);
        }

        public string TqlForStaticData(string symbol)
        {
            // The field list comes from the base WhatClause and the symbol is quoted under 1003;
            // symbol X gives SECURITY;<fields>;1003='X'.
            return string.Format("SECURITY;{0};1003='{1}'", this.WhatClause, symbol);
        }


        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnSecurity.Raise(this, new DataEventArgs<SecurityRecord>(block, isRequestData, item));
        }
    }
}

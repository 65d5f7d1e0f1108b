/*
 * Reads account rows through the ORDER table on the ACCOUNT_GATEWAY service and raises
 * OnXPermsAccounts with them typed as XPermsAccountsRecord.
 */
namespace MitaTia.Api.Domain.XPerms
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class XPermsAccountsTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<XPermsAccountsRecord>> OnXPermsAccounts;

        public XPermsAccountsTable(ToolkitApp app, string machine = null) :
            base(app, "ACCOUNT_GATEWAY", "ORDER", machine)
        {

        }

        public string TqlForXPermsAccounts()
        {
            // Asks ACCOUNT for every field with nothing after the last semicolon, so the query
            // itself filters out no account.
            var tql = "ACCOUNT;*;";
            return tql;
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnXPermsAccounts.Raise(this, new DataEventArgs<XPermsAccountsRecord>(block, isRequestData, item));
        }
    }
}

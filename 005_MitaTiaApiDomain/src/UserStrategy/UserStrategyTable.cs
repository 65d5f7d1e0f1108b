/*
 * Builds READ queries for the UCS table on the ACCOUNT_GATEWAY service and raises OnUserStrategy
 * with replies typed as StrategyRecord. It does not override WantData, so advise requests go to
 * the base class unchanged.
 */
namespace MitaTia.Api.Domain.UserStrategy
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class UserStrategyTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<StrategyRecord>> OnUserStrategy;

        public UserStrategyTable(ToolkitApp app, string machine = null) :
            base(app, "ACCOUNT_GATEWAY", "UCS", machine)
        {
        }

        public string TqlForUCSStratList(string username,string firmname)
        {
            // Username and firm name are placed inside single quotes as given, so user u1 and firm
            // f1 give ...13100='u1',31761='f1'.
            var tql = "UCS;*;31750=READ,31751=STRATEGYLIST,13100='" + username + "',31761='" + firmname + "'";           
            return tql;
        }
        public string TqlForUCSFirmName(string username)
        {
            // Same READ form, but with USER as the target and the firm filter set to the wildcard
            // '*'.
            var tql = "UCS;*;31750=READ,31751=USER,13100='" + username +"',31761='*' ";
            return tql;
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnUserStrategy.Raise(this, new DataEventArgs<StrategyRecord>(block, isRequestData, item));
        }
    }
}

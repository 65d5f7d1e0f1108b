/*
 * Requests XPerms account records and prints each distinct account id built from them. Run
 * registers the request, starts an XPermsAccountsTable and waits up to 10000 ms on _evtGotData,
 * which both table_OnXPermsAccounts and table_OnDead set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.XPerms;

namespace MitaTiaApiQuickStart.Examples {
    /// <summary>
    /// This example retrieves the Xperm. accounts to which the logged in user is permissioned.
    /// </summary>
    class XPermsAccounts : Example {
        AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public XPermsAccounts() : base("XPerms", "request all trading accounts", ExampleCategory.OrderEntry, false)
        { }

        protected override void Run(ToolkitApp app) {
            using (var table = new XPermsAccountsTable(app, null)) {
                
                table.WantData(table.TqlForXPermsAccounts(), true, false);

                table.OnXPermsAccounts += table_OnXPermsAccounts;
                table.OnDead += table_OnDead;
                table.Start();

                // The result is ignored, so DONE is written after data, a failure or a 10000 ms
                // timeout alike.
                WaitAny(10000, _evtGotData);
            }
            WriteLine("DONE");
        }

        /// <summary>
        /// Connection failed
        /// </summary>
        private void table_OnDead(object sender, EventArgs e) {
            WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
        }

        private void table_OnXPermsAccounts(object sender, DataEventArgs<XPermsAccountsRecord> e) {
            Dictionary<String, bool> all = new Dictionary<string, bool>();
            WriteLine("You are permissioned for the following accounts:");
            foreach (var r in e) {
                string accountid = string.Format("{0}.{1}.{2}.{3}", r.Bank, r.Branch, r.Customer, r.Deposit);
                // keep a dictionary so there are no duplicates
                if (!all.ContainsKey(accountid)) {
                    all[accountid] = true;
                    WriteLine("   {0}", accountid);
                }
            }

            _evtGotData.Set();
        }
    }
}

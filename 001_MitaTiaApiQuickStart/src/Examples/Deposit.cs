/*
 * Requests today's account balances and prints one block per deposit record, or a notice when none
 * come back. Run builds the DepositTable, registers the query and handlers, starts it, then waits
 * up to 10 seconds on _evtGotData. The data handler sets that event for both empty and non-empty
 * replies, and the failure handler sets it too, so the wait ends on any outcome short of the
 * timeout.
 */
using System;

using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Deposit;
using MitaTia.Api.Application;
using System.Threading;

namespace MitaTiaApiQuickStart.Examples
{
    class Deposit : Example
    {
        private AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public Deposit()
            : base("Deposit", "request today's balances", ExampleCategory.OrderEntry, false)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            using (var table = new DepositTable(app))
            {
                table.WantData(table.TqlForDeposits());
                table.OnDeposit += table_OnDeposit;
                table.OnDead += table_OnDead;
                table.Start();
                WaitAny(10000, _evtGotData);
            }
            WriteLine("DONE");
        }

        void table_OnDead(object sender, System.EventArgs e)
        {
            WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
            return;
        }

        void table_OnDeposit(object sender, DataEventArgs<DepositRecord> e)
        {
            // An empty reply still counts as a reply: it prints a pointer to the XPerms example
            // and still signals the waiting Run.
            if (e.Count == 0)
            {
                WriteLine("GOT NO BALANCES FOR TODAY");
                WriteLine("(to list ALL accounts, see example 'XPerms')");
            }
            else
            {
                WriteLine("GOT BALANCES");
                foreach (var dep in e)
                {
                    // Bank, branch, customer and deposit are joined with dots to identify the
                    // account, followed by the paired equity, cash and MMR values.
                    WriteLine("  --> {0}.{1}.{2}.{3}", dep.Bank, dep.Branch, dep.Customer, dep.Deposit);
                    WriteLine("      ExcessEquity=({0},{1})", dep.ExcessEq0, dep.ExcessEq);
                    WriteLine("      Cash=({0},{1})", dep.CashBalance, dep.CashBalanceAdj);
                    WriteLine("      MMR=({0},{1},{2})", dep.Mmr0, dep.Mmr0Adj, dep.Mmr);
                }
            }
            _evtGotData.Set();
        }
    }
}

/*
 * Searches the symbol guide by company name and prints each returned symbol with its description.
 * Run starts a SymbolGuideTable and waits up to 10000 ms for table_OnLive or table_OnDead to
 * signal _evtConnected. It then sends the request for "MICROSOFT" and waits up to 10000 ms more
 * for table_OnSymbolGuide to signal _evtGotData.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.SymbolGuide;

namespace MitaTiaApiQuickStart.Examples
{
    // This example looks for data for a specific symbol in a symbology data source, by looking up the company name

    class SymbolGuideCompanyName : Example {
        AutoResetEvent _evtGotData = new AutoResetEvent(false);
        AutoResetEvent _evtConnected = new AutoResetEvent(false);

        public SymbolGuideCompanyName() : base("SymbolGuide", "look up symbols from company name", ExampleCategory.MarketData, false) {
        }

        protected override void Run(ToolkitApp app) {
            using (var table = new SymbolGuideTable(app)) {
                table.OnSymbolGuide += table_OnSymbolGuide;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;
                table.Start();

                // table_OnDead also sets _evtConnected, so the request is still sent after a
                // failed connection.
                if (WaitAny(10000, _evtConnected)) {
                    WriteLine("LOOKUP COMPANY NAME:");
                    table.WantData(table.TqlForSymbolDataFromCompany("MICROSOFT"), true, false);

                    if (!WaitAny(10000, _evtGotData)) {
                        WriteLine("... TIMED OUT");
                    }
                }
            }

            WriteLine("DONE");
        }

        /// <summary>
        /// Connection failed
        /// </summary>
        private void table_OnDead(object sender, EventArgs e) {
            WriteLine("CONNECTION FAILED");
            _evtConnected.Set();
        }

        private void table_OnLive(object sender, EventArgs e) {
            _evtConnected.Set();
        }

        /// <summary>
        /// Event raised when data arrives
        /// </summary>
        private void table_OnSymbolGuide (object sender, DataEventArgs<SymbolGuideRecord> e) {
            foreach (SymbolGuideRecord r in e) {
                WriteLine("   SYMBOL:      {0}", r.DispName);
                WriteLine("      COMPANY:  {0}", r.SymbolDesc);
            }

            // Set after the whole batch is printed, including an empty one, so a search with no
            // matches ends the wait instead of timing out.
            _evtGotData.Set();
        }
    }
}

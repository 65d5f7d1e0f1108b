/*
 * Requests corporate-action records for the symbol in _symbol and prints each record's display
 * name, effective date and type. Run builds a CorpActTable, registers the query and both handlers
 * before Start, then waits up to 10 seconds on _evtGotData. Either the data handler or the
 * connection-failure handler sets that event, so Run moves on after the first reply, a failure or
 * the timeout, and the using block disposes the table in each case.
 */
using System;
using System.Threading;

using MitaTia.Api.Domain;
using MitaTia.Api.Domain.CorpAct;
using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart.Examples
{
    class CorpAct : Example
    {
        private AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public CorpAct()
            : base("CorpAct", "request corporate actions", ExampleCategory.MarketData, true)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            using (var table = new CorpActTable(app))
            {
                table.WantData(table.TqlForCorporateActions(_symbol));
                table.OnCorpAct += table_OnCorpAct;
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

        void table_OnCorpAct(object sender, DataEventArgs<CorpActRecord> e)
        {
            foreach (var rec in e)
            {
                WriteLine("Symbol:   {0}", rec.DispName);
                WriteLine("    Date: {0}", rec.CaEffDate);
                WriteLine("    Type: {0}", rec.CaType);
            }
            _evtGotData.Set();
        }
    }
}

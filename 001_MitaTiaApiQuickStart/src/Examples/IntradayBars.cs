/*
 * Requests intraday bars for _symbol and prints up to ten rows per record, with date, time, volume
 * and prices. Run creates an IntradayTable, sets the query and handlers before Start, and waits up
 * to 10 seconds on _evtGotData. Either the data handler or the failure handler sets that event,
 * and leaving the using block disposes the table whatever the outcome.
 */
using System;
using System.Threading;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Intraday;
using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart.Examples
{
    class IntradayBars : Example
    {
        private AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public IntradayBars()
            : base("Intraday", "request intraday bars", ExampleCategory.MarketData, true)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            using (var table = new IntradayTable(app))
            {
                table.WantData(table.TqlForIntradayBars(_symbol, 15, 3));
                table.OnIntraday += table_OnIntraday;
                table.OnDead += table_OnDead;
                table.Start();
                WaitAny(10000, _evtGotData);
            }
            WriteLine("DONE");
        }

        private void table_OnDead(object sender, System.EventArgs e)
        {
            WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
            return;
        }

        void table_OnIntraday(object sender, DataEventArgs<IntradayRecord> e)
        {
            // Limits display to ten rows per record; e.g. a record with 25 rows prints rows 0 to 9
            // and then reports 15 omitted.
            const int maxToDisplay = 10;

            foreach (var intraday in e)
            {
                // Header order matches the arguments of the WriteLine below: date, time, volume,
                // then high, low, open and settle.
                WriteLine("DATE\tTIME\tACVOL\tHIGH\tLOW\tOPEN\tSETTLE");

                for (int i = 0; i < intraday.Count && i < maxToDisplay; ++i)
                {
                    WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                        intraday.TrdDate[i].ToShortDateString(),
                        intraday.TrdTim1[i],
                        intraday.AcVol1_64[i],
                        intraday.High1[i], intraday.Low1[i], intraday.OpenPrc[i], intraday.Settle[i]);
                }
                if (intraday.Count > maxToDisplay)
                    WriteLine("--- {0} MORE ROWS OMITTED --", intraday.Count - maxToDisplay);
            }
            _evtGotData.Set();
        }
    }
}

/*
 * Fetches daily, then weekly, then monthly bars for _symbol and prints up to ten rows of each
 * record. Each stage creates its own DailyTable, wires the handlers, starts it and waits up to 10
 * seconds on the shared _evtGotData, which the data handler and the failure handler both set. The
 * result of each wait, kept in hr, decides whether the next stage runs, and each table is disposed
 * before the next one is built.
 */
using System;

using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Daily;
using MitaTia.Api.Application;
using System.Threading;

namespace MitaTiaApiQuickStart.Examples
{
    class DailyBars : Example
    {
        /// <summary>
        /// Auto-reset, so each wait that sees the signal consumes it and the next stage has to wait
        /// for a fresh one.
        /// </summary>
        private AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public DailyBars()
            : base("Daily", "daily, weekly, and monthly bars", ExampleCategory.MarketData, true)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            var hr = true;
            WriteLine("--- DAILY BARS ---");
            using (var table = new DailyTable(app))
            {
                // The weekly and monthly requests below repeat this call with the same symbol,
                // DateTime.Now and 60 arguments, changing only the BarInterval.
                table.WantData(table.TqlForDailyBars(_symbol, DailyTable.BarInterval.Daily, DateTime.Now, 60), true);
                table.OnDaily += table_OnDaily;
                table.OnDead += table_OnDead;
                table.Start();
                hr = WaitAny(10000, _evtGotData);
            }

            // The weekly request goes out only when the daily wait returned true; the monthly
            // stage below is gated the same way by the weekly result.
            if (hr)
            {
                WriteLine("--- WEEKLY BARS ---");
                using (var table = new DailyTable(app))
                {
                    table.WantData(table.TqlForDailyBars(_symbol, DailyTable.BarInterval.Weekly, DateTime.Now, 60), true);
                    table.OnDaily += table_OnDaily;
                    table.OnDead += table_OnDead;
                    table.Start();
                    hr = WaitAny(10000, _evtGotData);
                }
            }

            if (hr)
            {
                WriteLine("--- MONTHLY BARS ---");
                using (var table = new DailyTable(app))
                {
                    table.WantData(table.TqlForDailyBars(_symbol, DailyTable.BarInterval.Monthly, DateTime.Now, 60), true);
                    table.OnDaily += table_OnDaily;
                    table.OnDead += table_OnDead;
                    table.Start();
                    hr = WaitAny(10000, _evtGotData);
                }
            }

            WriteLine("DONE");
        }

        void table_OnDead(object sender, System.EventArgs e)
        {
            WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
            return;
        }

        void table_OnDaily(object sender, DataEventArgs<DailyRecord> e)
        {
            // Caps printed rows per record at ten; e.g. a record with 60 rows prints rows 0 to 9
            // and then a line reporting 50 more omitted.
            const int maxToDisplay = 10;

            foreach (var daily in e)
            {
                // Each record gets its own header, and its values sit in columns indexed by i, one
                // entry per bar.
                WriteLine("DATE\t\tHIGH\tLOW\tOPEN\tSETTLE\tACVOL");
                WriteLine("========================================================");

                for (int i = 0; i < daily.Count && i < maxToDisplay; ++i)
                {
                    WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
                        daily.TrdDate[i].ToShortDateString(),
                        daily.High1[i], daily.Low1[i], daily.OpenPrc[i], daily.Settle[i], daily.ACVol1_64[i]);
                }
                if (daily.Count > maxToDisplay)
                    WriteLine("--- {0} MORE ROWS OMITTED --", daily.Count - maxToDisplay);
            }
            // Signalled once per callback, after every record in it has been printed.
            _evtGotData.Set();
        }
    }
}

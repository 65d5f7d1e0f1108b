/*
 * Builds a net position book through a PositionCache, prints a snapshot once the cache reports
 * live, then prints aggregate updates for 30 seconds. _gotLive is shared by the live and dead
 * handlers; a dead signal also satisfies the first wait, so the snapshot is printed in that case
 * too. After the snapshot Run resets the event and waits again, so a later live or dead signal
 * ends the update window early and otherwise the 30-second timeout does.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain.Position;

namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// request the users positions, and organize them in a book
    /// </summary>
    internal class PositionBook : Example
    {
        /// <summary>
        /// Shared by the live and dead handlers; reused for both waits in Run.
        /// </summary>
        readonly AutoResetEvent _gotLive = new AutoResetEvent(false);
        
        public PositionBook() : base("Position", "request today's net positions", ExampleCategory.OrderEntry) { }

        protected override void Run(ToolkitApp app)
        {
            using (PositionCache cache = new PositionCache(app))
            {
                cache.OnLive += this.cache_OnLive;
                cache.OnDead += this.cache_OnDead;
                cache.Start();

                if (WaitAny(10000, _gotLive))
                {
                    this.WriteLine("GOT BOOK:");
                    this.DisplayBook(cache);

                    this.WriteLine("WAITING 30 MORE SECONDS FOR UPDATES:");
                    // Attached only after the snapshot, so updates before this point are not
                    // printed.
                    cache.OnAggregatePosition += this.cache_OnAggregatePosition;
                    // The successful wait already cleared the AutoResetEvent; Reset also drops a
                    // Set that arrived between that wait and here.
                    _gotLive.Reset();
                    WaitAny(30000, _gotLive);
                }
                else
                {
                    this.WriteLine("ERROR: BOOK NOT RECEIVED IN 10 SECONDS");
                }
            }

            this.WriteLine("DONE.");
        }

        private void cache_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");
            _gotLive.Set();
        }

        private void cache_OnLive(object sender, EventArgs e)
        {
            _gotLive.Set();
        }

        private void DisplayBook(PositionCache cache)
        {
            // GetAll() returns a copy of PositionCache's current book
            // 'AggregatePosition' is a class which holds aggregate position data for a specific
            //   B-B-C-D and symbol
            foreach (AggregatePosition aggReport in cache.GetAll())
                this.WriteLine("    BOOK: {0}.{1}.{2}.{3}, {4}, {5} @ {6}",
                aggReport.Bank, aggReport.Branch, aggReport.Customer, aggReport.Deposit,
                aggReport.DispName, aggReport.TotalPos, aggReport.TotalAvgPrc);
        } // DisplayBook()

        // respond to updates
        private void cache_OnAggregatePosition(object sender, AggregatePositionEventArgs e)
        {
            // Each update prints the same fields as a book line, taken from e.Pos.
            this.WriteLine("    UPDATE: {0}.{1}.{2}.{3}, {4}, {5} @ {6}",
                e.Pos.Bank, e.Pos.Branch, e.Pos.Customer, e.Pos.Deposit,
                e.Pos.DispName, e.Pos.TotalPos, e.Pos.TotalAvgPrc);
        }
    } // class PositionBook
} // namespace MitaTiaApiQuickStart.Examples

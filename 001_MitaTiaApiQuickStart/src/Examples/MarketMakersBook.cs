/*
 * Builds a live Level-2 book for the symbol through a cache, waits for the cache to report it is
 * live, prints ten seconds of incremental updates, then prints the top 20 rows of bids and asks
 * side by side. The live and dead handlers share one AutoResetEvent, and _failed tells Run which
 * of them fired. The update handler is attached only after the initial wait succeeds and removed
 * before the summary, so only changes during the sleep are printed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.MarketMakers;

namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// request and maintain a book of all quotes 
    /// </summary>
    internal class MarketMakersBook : Example
    {
        /// <summary>
        /// Set by either the live or the dead handler; one Set releases the single wait in Run.
        /// </summary>
        readonly AutoResetEvent _gotInitialData = new AutoResetEvent(false);
        /// <summary>
        /// Set by the dead handler before it signals the event, so Run can tell a failure from a
        /// live book after the wait returns.
        /// </summary>
        bool _failed;
        
        public MarketMakersBook() : base("MarketMakers", "display a complete book of Level-2 quotes", ExampleCategory.MarketData, needsMarketDataConnectivity: true) { }

        protected override void Run(ToolkitApp app)
        {
            using (MarketMakersCache cache = new MarketMakersCache(app, _symbol))
            {
                // Cleared per run so a failure in an earlier run does not suppress this one.
                _failed = false;
                cache.OnLive += this.cache_OnLive;
                cache.OnDead += this.cache_OnDead;
                cache.Start();

                // Both a timeout (false from WaitAny) and a dead signal (_failed true) skip the
                // update display and the book summary.
                if (WaitAny(10000, _gotInitialData) && !_failed)
	            {
                    this.WriteLine("GOT INITIAL BOOK; DISPLAYING 10 SECONDS OF UPDATES...");

                    // cache is live; add our handler to get updates
                    cache.OnMarketMakers += this.cache_OnMarketMakers;
                    // and now sleep for a little while to let them pile up
                    Thread.Sleep(10000);
                    // Removing the handler ends the update display before the book summary is
                    // written.
                    cache.OnMarketMakers -= this.cache_OnMarketMakers;

                    this.WriteLine("BOOK SUMMARY (TOP 20 QUOTES):");
                    // WriteBook pads whichever of the lists it is given is shorter, so the lists
                    // passed here are changed in place.
                    WriteBook(cache.Bids, cache.Asks, 20);
                }
            }

            this.WriteLine("DONE.");
        }

        private void cache_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");
            _failed = true;
            _gotInitialData.Set();
        }

        private void cache_OnLive(object sender, EventArgs e)
        {
            _gotInitialData.Set();
        }

        private void cache_OnMarketMakers(object sender, MarketMakersCache.MarketMakersCacheEvent e)
        {
            foreach (MarketMakersRecord record in e)
	        {
                // The flags come from the event, not the record, so every record in one event
                // shows the same status text.
                List<string> status = new List<string>();
                if (e.BidSet)
                    status.Add("Bid Set");
                if (e.AskSet)
                    status.Add("Ask Set");
                if (e.BidCleared)
                    status.Add("Bid Cleared");
                if (e.AskCleared)
                    status.Add("Ask Cleared");

                // With BidSet and AskCleared true the suffix is "(Bid Set,Ask Cleared)"; with no
                // flags it is empty.
                var s = status.Count == 0 ? "" : "(" + String.Join(",", status) + ")";

                // The ,8 and ,4 widths right-align the id and the size and price columns so update
                // lines stay aligned.
                this.WriteLine("Update: {0,8}: [{1,4}@{2,4}] [{3,4}@{4,4}] '{5}' {6}", record.MktMkrId, 
                    record.MktMkrBidsize, record.MktMkrBid,
                    record.MktMkrAsksize, record.MktMkrAsk,
                    record.MktMkrStatus, s);
	        }
        }

        /// <summary>
        /// Pads the shorter list with one shared empty record so index i is valid in both, then
        /// prints at most count rows; for example 3 bids, 5 asks and count 20 give bids padded to 5
        /// and 5 rows printed.
        /// </summary>
        private void WriteBook(List<MarketMakersRecord> bids, List<MarketMakersRecord> asks, int count)
        {
            // One dummy instance fills every padding slot; disp turns its null fields into empty
            // cells.
            MarketMakersRecord dummy = new MarketMakersRecord(new Row());

            // make both lists the same length
            while (bids.Count < asks.Count)
                bids.Add(dummy);
            while (asks.Count < bids.Count)
                asks.Add(dummy);
            
            for (int i = 0; i < bids.Count && i < count; i++)
            {
                this.WriteLine("{0,15}\t{1}\t{2}\t{3}\t{4}\t\t{5,15}\t{6}\t{7}\t{8}\t{9}", 
                    disp(bids[i].MktMkrId), 
                    disp(bids[i].MktMkrBid), disp(bids[i].MktMkrBidsize), disp(bids[i].MktMkrBidTime), 
                    disp(bids[i].MktMkrStatus),
                    disp(asks[i].MktMkrId), 
                    disp(asks[i].MktMkrAsk), disp(asks[i].MktMkrAsksize), disp(asks[i].MktMkrAskTime), 
                    disp(asks[i].MktMkrStatus));
            } // for
        } // WriteBook()

        /// <summary>
        /// Generic so both reference types and Nullable&lt;T&gt; values pass the same null test; a
        /// Nullable&lt;T&gt; without a value compares equal to null and yields "".
        /// </summary>
        private string disp<T>(T x)
        {
            // value of type string? or Nullable<T> has a value?
            return x != null ? x.ToString() : "";
        }
    } // class MarketMakersBook
} // namespace MitaTiaApiQuickStart.Examples

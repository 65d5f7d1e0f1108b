/*
 * Requests the day's submitted orders of any status through an order cache and prints the first
 * ten records of the response. The order handler ignores notifications whose Response is false,
 * prints a summary of what it got, and sets _evtGotData; the dead handler sets it too. Run waits
 * up to 1200000 ms and reports elapsed time from a Stopwatch.
 */
using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using System;
using System.Diagnostics;
using System.Threading;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// request an order, its fills, and updates
	/// </summary>
	internal class Order : Example
	{
        /// <summary>
        /// Released by the first data response or by a dead connection.
        /// </summary>
        readonly AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public Order() : base("Order", "request list of today's activity", ExampleCategory.OrderEntry) { }

        protected override void Run(ToolkitApp app)
        {
            Stopwatch s = new Stopwatch();
            s.Start();

            using (OrderCache cache = new OrderCache(app))
            {
                cache.OnOrder += new EventHandler<DataEventArgs<OrderRecord>>(cache_OnOrder);
                cache.OnDead += new EventHandler<EventArgs>(cache_OnDead);

                // Both filters are set before Start so the request is made with them.
                cache.OnlyRequestSubmits = true;
                cache.OnlyRequestLiveOrPending = false;				// get orders regardless of status
                cache.Start();

                // 1,200,000 ms is 20 minutes.
                int TIMEOUT = 1200000;
                WaitAny(TIMEOUT, _evtGotData);
            }

            this.WriteLine("DONE. (elapsed time {0})", s.Elapsed);
        }

        private void cache_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
        }

        void cache_OnOrder(object sender, DataEventArgs<OrderRecord> e)
        {
            // Returning here does not set the event, so Run keeps waiting for a real response.
            if (!e.Response) // this is not 'data' but a notification of startup/shutdown of the application
                return;

            if (e.Count == 0)
            {
                this.WriteLine("GOT NO ACTIVITY FOR TODAY");
            }
            else
            {
                this.WriteLine("GOT TODAY'S ACTIVITY");
                int displayed = 0;
                int skipped = 0;
                foreach (var record in e)
                {
                    // With 15 records, 10 are displayed and 5 skipped, and the summary line is
                    // printed; with 10 or fewer no summary is printed.
                    if (displayed < 10)
                    {
                        DisplayOrder(record);
                        displayed++;
                    }
                    else
                        skipped++;
                }

                if (skipped > 0)
                    this.WriteLine("(DISPLAYED {0}, SKIPPED {1})", displayed, skipped);
            } // else if got data

            // Set for both an empty and a non-empty response, so either ends Run's wait.
            _evtGotData.Set();
        } // cache_OnOrder()
    }
}

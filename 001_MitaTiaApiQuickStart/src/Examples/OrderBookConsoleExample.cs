/*
 * Loads today's orders of every status into an OrderBook, waits for the population-complete event,
 * then prints the order count and up to ten history entries of the first order. The only wait is
 * on _evtGotData, which an anonymous delegate sets when population completes. No
 * connection-failure handler is attached, so Run leaves the wait only on completion or after
 * 1200000 ms.
 */
using System.Diagnostics;
using System.Threading;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// request positions, load them into a book, and display the book, then maintain the book
	/// </summary>
	internal class OrderBookConsoleExample : Example
	{
        readonly AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public OrderBookConsoleExample() : base("Order", "request today's activity and organize in a book", ExampleCategory.OrderEntry) { }
		
        protected override void Run(MitaTia.Api.Application.ToolkitApp app)
		{
            Stopwatch s = new Stopwatch();
            s.Start();

            using (MitaTia.Api.Domain.Order.OrderBook book = new MitaTia.Api.Domain.Order.OrderBook())
            {
                this.WriteLine("START LOADING BOOK...");
                // Set before PopulateBook so population covers orders regardless of status.
                book.PopulateOnlyLiveAndPending = false;
                // Attached before PopulateBook so a completion raised during that call is not
                // missed.
                book.OnPopulateComplete += delegate { _evtGotData.Set(); };
                book.PopulateBook(false);

                int TIMEOUT = 1200000;
                // Returning on timeout skips the summary and DONE lines; the using block still
                // disposes the book.
                if (!WaitAny(TIMEOUT, _evtGotData))
                    return;

                this.WriteLine("...DONE LOADING BOOK");
                MitaTia.Api.Domain.Order.OrderBook.BookOrder[] orders = book.Orders;
                if (orders.Length == 0)
                {
                    this.WriteLine("... NO ORDERS FOUND");
                }
                else
                {
                    this.WriteLine("FOUND {0} ORDERS", orders.Length);
                    // Indexing is valid here because the empty case was handled above.
                    var o0 = orders[0];
                    this.WriteLine("FIRST ORDER IS:");
                    var n = o0.OrderHistory.Count;

                    // With 14 history events, 10 are displayed and "(and 4 more events)" follows.
                    for (int i = 0; i < 10 && i < n; i++) 
                        DisplayOrder(o0.OrderHistory[i]);
                    if (n > 10)
                        this.WriteLine("(and {0} more events)", n - 10);
                }
            }

            this.WriteLine("DONE. (elapsed time {0})", s.Elapsed);
        }
	}
}

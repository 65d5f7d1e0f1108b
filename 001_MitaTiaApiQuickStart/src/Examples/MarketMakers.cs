/*
 * Subscribes to market-maker quotes for the example's symbol and prints each one until a display
 * limit is reached, the connection dies, or 30 seconds pass. Run resets the shared counter and
 * event, attaches the data and dead handlers to the table, starts it and blocks on the event. The
 * data handler counts records with Interlocked and sets the event once the count reaches the
 * limit; the dead handler sets it too. Leaving the using block disposes the table before DONE is
 * printed.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.MarketMakers;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// best quote for symbol for each market maker
	/// </summary>
	internal class MarketMakers : Example
	{
        /// <summary>
        /// Upper bound on counted records: Interlocked.Increment returns the new count, so with 200
        /// the records counted 1 through 199 are printed and the 200th and later only set the
        /// event.
        /// </summary>
        private const long _maxToDisplay = 200;
        private long _numDisplayed;
        private ManualResetEvent _done;

        public MarketMakers() : base("MarketMakers", "request and watch level2", ExampleCategory.MarketData, needsMarketDataConnectivity: true) { }

		protected override void Run(ToolkitApp app)
		{
            // Counter and event are recreated at the start of Run so state from an earlier run on
            // this instance does not carry over.
            _numDisplayed = 0;
            _done = new ManualResetEvent(false);
            
			using (MarketMakersTable marketMakersTable = new MarketMakersTable(app))
			{
				marketMakersTable.WantData(marketMakersTable.TqlForQuotes(_symbol, null), wantInitial: true, wantDead: true);
				marketMakersTable.OnMarketMakers += this.lq_OnData;
                marketMakersTable.OnDead += this.lq_OnDead;
                marketMakersTable.Start();

                // A false result from the 30000 ms wait means the event was never set, which is
                // reported as a timeout or stop.
                if (!WaitAny(30000, _done))
                    this.WriteLine("(TIMED OUT OR STOPPED BEFORE {0} UPDATES RECEIVED.)", _maxToDisplay);
            }

            this.WriteLine("DONE.");
        }

        private void lq_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED.");
            _done.Set();
        }

        private void lq_OnData(object sender, DataEventArgs<MarketMakersRecord> args)
        {
	        foreach (MarketMakersRecord record in args)
	        { 
                // Records whose QuoteUpdateType is 7 are skipped before counting, so they neither
                // print nor use up the display limit.
                if (record.QuoteUpdateType == 7)
                    continue;

                // Set on an already signalled ManualResetEvent leaves it signalled, so every
                // record past the limit can call it again without effect.
                if (System.Threading.Interlocked.Increment(ref _numDisplayed) < _maxToDisplay)
			        this.WriteLine("{0}\t{1}\t\t{2}\t{3}\t\t{4}\t{5}\t{6}", 
                        record.DispName, record.MktMkrId, record.MktMkrAskTime, record.MktMkrAsk, record.MktMkrBidTime,
                        record.MktMkrBid, record.MktMkrStatus);
                else
                    _done.Set();
	        } // foreach
        } // lq_OnData()

    } // class MarketMakers
} // namespace MitaTiaApiQuickStart.Examples

/*
 * Streams live trades for _symbol for 20 seconds, adds a second symbol for another 20, then drops
 * it and watches the first alone for a final 20. One LiveQuoteTable carries all three phases: the
 * second subscription is added with WantData on the running table and later removed with
 * UnadviseData. The shared counters are reset before each phase and printed after it; records with
 * a trade price count as trades, the rest as ignored quotes. The failure handler sets
 * _lostConnection, which every timed wait watches, and Run returns without printing DONE whenever
 * a wait returns false.
 */
using System;
using System.Threading;

using MitaTia.Api.Domain.Livequote;
using MitaTia.Api.Domain;
using MitaTia.Api.Communication;
using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart.Examples
{
    class LiveQuoteTableExample : Example
    {
        public LiveQuoteTableExample()
            : base("Livequote", "request and watch level1", ExampleCategory.MarketData, true)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            _numDisplayed = 0;
            _numIgnored = 0;

            using (var connection = new LiveQuoteTable(app))
            {
                // Picks a second symbol that differs from the main one: INTC when _symbol is MSFT,
                // otherwise MSFT.
                string symbol2 = _symbol == "MSFT" ? "INTC" : "MSFT";
                // Built once so the identical string can subscribe the second symbol and later
                // unsubscribe it.
                string tql2 = connection.TqlForBidAskTrade(symbol2);

                connection.WantData(connection.TqlForBidAskTrade(_symbol), true, true);
                connection.OnData += lq_OnData;
                connection.OnDead += lq_OnDead;
                connection.OnAck += lq_OnAck;
                connection.Start();

                WriteLine("------");
                WriteLine("WATCHING {0} FOR 20 SECONDS...", _symbol);

                // Resetting after Start clears anything counted by records that arrived before
                // this line.
                _numDisplayed = _numReceived = _numIgnored = 0;
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return;
                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES",
                    _numDisplayed, _numReceived, _numIgnored);

                WriteLine("------");
                WriteLine("WATCHING {0} and {1} FOR 20 SECONDS...", _symbol, symbol2);

                _numDisplayed = _numReceived = _numIgnored = 0;
                connection.WantData(tql2, true, true);
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return;
                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES",
                    _numDisplayed, _numReceived, _numIgnored);

                WriteLine("------");
                // Removes only the second symbol's subscription; updates for _symbol keep
                // arriving.
                connection.UnadviseData(tql2);
                WriteLine("WATCHING JUST {0} FOR 20 SECONDS...", _symbol);
                _numDisplayed = _numReceived = _numIgnored = 0;
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return;
                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES", 
                    _numDisplayed, _numReceived, _numIgnored);
            }
            WriteLine("DONE.");
        }

        private void lq_OnAck(object sender, AckEventArgs ackEventArgs)
        {
            // Status is tested as a bit flag: bit 0x8000 set prints ACK, otherwise NACK; e.g.
            // 0x8001 prints ACK and 0x0001 prints NACK.
            WriteLine("... GOT {0} for TQL ITEM {1}", ((ackEventArgs.Status & 0x8000) != 0) ? "ACK" : "NACK", ackEventArgs.Item);
        }

        void lq_OnDead(object sender, EventArgs e)
        {
            WriteLine("CONNECTION FAILED.");
            _lostConnection.Set();
            return;
        }

        void lq_OnData(object sender, DataEventArgs<LivequoteRecord> args)
        {
            foreach (var rec in args)
            {
                if (rec.Trdprc1 != null)
                {
                    // Every trade is counted, but one is printed only while the new count is below
                    // 20, so at most 19 appear per phase; e.g. the 20th trade raises _numReceived
                    // to 20 and is counted but not printed.
                    if (Interlocked.Increment(ref _numReceived) < MaxToDisplay)
                    {
                        Interlocked.Increment(ref _numDisplayed);
                        WriteLine("{0} last {1} at {2}", rec.DispName, rec.Trdprc1, rec.Trdtim1);
                    }
                }
                else
                {
                    Interlocked.Increment(ref _numIgnored);
                }
            }
        }

        #region Private members

        const long MaxToDisplay = 20;

        /// <summary>
        /// Incremented with Interlocked in the data handler while Run reads and resets them between
        /// phases.
        /// </summary>
        long _numReceived, _numDisplayed, _numIgnored;
        readonly AutoResetEvent _lostConnection = new AutoResetEvent(false);

        #endregion
    }
}

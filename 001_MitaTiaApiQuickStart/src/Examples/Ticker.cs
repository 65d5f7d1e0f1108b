/*
 * Streams trades from the NYS ticker for a fixed interval and counts them. Run subscribes a
 * TickerTable to the exchange, then blocks in WaitForIntervalOrError on _lostConnection for 20000
 * ms. Meanwhile lq_OnData, running from the table's events, counts records that carry a trade
 * price and prints the first few. lq_OnDead sets _lostConnection to end the wait early.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Livequote;
using MitaTia.Api.Domain.Ticker;

namespace MitaTiaApiQuickStart.Examples
{

    class Ticker : Example {
        const long _maxToDisplay = 20;
        long _numReceived = 0;
        long _numDisplayed = 0;
        long _numIgnored = 0;

        readonly AutoResetEvent _lostConnection = new AutoResetEvent(false);

        /// <summary>
        /// CTOR
        /// </summary>
        public Ticker() : base("Ticker", "watch ticker for NYS", ExampleCategory.MarketData, false) {
        }

        protected override void Run(ToolkitApp app) {
            _numDisplayed = 0;
            _numIgnored = 0;

            using (var table = new TickerTable(app, "&TICKERS&")) {
                String tql = table.TqlForExchange("NYS");
                table.WantData(tql, false, true);
                table.OnData += lq_OnData;
                table.OnDead += lq_OnDead;
                table.OnAck += lq_OnAck;
                table.Start();

                WriteLine("WATCHING TICKER FOR 20 SECONDS...");
                _numDisplayed = _numReceived = _numIgnored = 0;
                // A false result returns at once, skipping the summary and DONE lines; the using
                // block still disposes the table.
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return; // timed out or connection lost

                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES", _numDisplayed, _numReceived, _numIgnored);
            }

            WriteLine("DONE.");
        }

        private void lq_OnAck(object sender, AckEventArgs ackEventArgs) {
            // Prints NACK when bit 0x8000 of the status is clear and ACK when it is set.
            WriteLine("... GOT {0} for TQL ITEM {1}",
                (ackEventArgs.Status & 0x8000) == 0 ? "NACK" : "ACK",
                ackEventArgs.Item);
        }

        /// <summary>
        /// Event raised when connection fails or is lost
        /// Display and unlock the main thread
        /// </summary>
        private void lq_OnDead(object sender, EventArgs e) {
            WriteLine("CONNECTION FAILED.");
            _lostConnection.Set();
        }

        /// <summary>
        /// Event raised when a data update arrives
        /// </summary>
        private void lq_OnData(object sender, DataEventArgs<TickerRecord> args) {
            foreach (var r in args) {
                if (r.Trdprc1.HasValue) {
                    // Interlocked keeps the counters consistent if data events overlap. Increment
                    // returns the new count, so a record is printed only while that count is still
                    // below _maxToDisplay; later trades are only counted.
                    if (Interlocked.Increment(ref _numReceived) < _maxToDisplay) {
                        Interlocked.Increment(ref _numDisplayed);
                        WriteLine("{0} last {1} at {2}", r.DispName, r.Trdprc1, r.Trdtim1);
                    }
                } else {
                    Interlocked.Increment(ref _numIgnored);
                }
            }
        }
    }
}

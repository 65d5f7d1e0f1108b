using System;
using System.Threading;

using MitaTia.Api.Application;
using MitaTia.Api.Domain.Livequote;

namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// Watches level 1 through a LiveQuoteCache over three 20 s windows. It counts trades (records
    /// with Trdprc1) and quotes.
    /// </summary>
    class LiveQuoteCacheExample : Example
    {
        public LiveQuoteCacheExample()
            : base("Livequote", "request and watch level1, using cache", ExampleCategory.MarketData, false)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            // Clears a signal left by a dead connection in an earlier run, which would otherwise
            // end the first wait at once.
            _lostConnection.Reset();
            _numDisplayed = _numReceived = _numIgnored = 0;

            // NOTE THAT YOU SHOULD ACTUALLY CREATE THE CACHE OUTSIDE
            // OF THE RUN METHOD IN A REAL CLASS. NO NEED TO CREATE THIS
            // MULTIPLE TIMES.

            using (var lq = new LiveQuoteCache(null, "TA_SRV"))
            {
                // Attached before Start so that connection state is reported from the first event.
                lq.OnDead += lq_OnDead;
                lq.OnLive += lq_OnLive;

                // You must start a LiveQuoteCache instance before
                // you can add symbols or register for event updates:
                lq.Start();

                // Adding symbols to the cache at any time will result
                // in OnBookUpdate being immediately called with the
                // initial cache data.
                lq.AddSymbol("INTC");
                lq.AddSymbol("MSFT");

                // Watch updates on all symbols:
                WriteLine("------");
                WriteLine("WATCHING INTC and MSFT FOR 20 SECONDS...");

                // Counters are zeroed at the start of each window, so each summary covers one
                // window only.
                _numDisplayed = _numReceived = _numIgnored = 0;
                lq.OnUpdate += lq_OnBookUpdate;
                // On a lost connection Run returns here, with no summary and no "DONE.".
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return;
                // Detaching before the summary keeps later updates out of this window's counts.
                lq.OnUpdate -= lq_OnBookUpdate;

                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES",
                    _numDisplayed, _numReceived, _numIgnored);

                // You can also interrogate the cache directly.
                var symbol = lq.GetSymbol("INTC");
                WriteLine("------");
                WriteLine("CURRENT DATA FOR INTC: ");
                WriteLine("last {0} at {1} [bid {2}, ask {3} ]", 
                    symbol.Data.Trdprc1, symbol.Data.Trdtim1,
                    symbol.Data.Bid, symbol.Data.Ask);


                // Watch updates on just one symbol:
                WriteLine("------");
                WriteLine("WATCHING JUST INTC FOR 20 SECONDS...");

                _numDisplayed = _numReceived = _numIgnored = 0;
                // The per-symbol subscription receives INTC updates only. It uses the same handler
                // and counters.
                symbol.OnUpdate += lq_OnBookUpdate;
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return;
                symbol.OnUpdate -= lq_OnBookUpdate;

                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES",
                    _numDisplayed, _numReceived, _numIgnored);

                // Delete one symbol:
                WriteLine("------");
                lq.DeleteSymbol("INTC");

                // Add a new symbol:
                lq.AddSymbol("AAPL");
                // A 1 s pause after adding AAPL, which still ends the run if the connection is
                // lost.
                if (!WaitForIntervalOrError(1000, _lostConnection))
                    return;

                // Watch updates on all symbols once again:
                WriteLine("WATCHING MSFT and AAPL FOR 20 SECONDS...");

                _numDisplayed = _numReceived = _numIgnored = 0;
                lq.OnUpdate += lq_OnBookUpdate;
                if (!WaitForIntervalOrError(20000, _lostConnection))
                    return;
                lq.OnUpdate -= lq_OnBookUpdate;

                WriteLine("DISPLAYED {0}/{1} TRADES AND IGNORED {2} QUOTES",
                    _numDisplayed, _numReceived, _numIgnored);
            }
            WriteLine("DONE.");
        }

        /// <summary>
        /// Called on toolkit threads, so the counters change only through Interlocked.
        /// </summary>
        void lq_OnBookUpdate(object sender, LiveQuoteCache.SymbolUpdateEventArgs args)
        {
            var rec = args.UpdateData;

            // Let's look for last trade; quote records are ignored.
            if (rec.Trdprc1 != null)
            {
                var n = Interlocked.Increment(ref _numReceived);
                // We don't want to choke the UI trying to display everything, so
                // only display the first 20 received...
                if (n < MaxToDisplay)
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

        void lq_OnDead(object sender, System.EventArgs e)
        {
            WriteLine("CONNECTION FAILED.");
            _lostConnection.Set();
            return;
        }

        void lq_OnLive(object sender, System.EventArgs e)
        {
            WriteLine("CONNECTED.");
        }

        #region Private Members

        /// <summary>
        /// Display cap per window. The counters are reset before each window.
        /// </summary>
        const long MaxToDisplay = 20;

        long _numReceived, _numDisplayed, _numIgnored;
        /// <summary>
        /// Set by lq_OnDead and consumed by whichever wait sees it first.
        /// </summary>
        AutoResetEvent _lostConnection = new AutoResetEvent(false);

        #endregion
    }
}

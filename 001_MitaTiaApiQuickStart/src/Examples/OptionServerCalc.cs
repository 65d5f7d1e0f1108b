/*
 * Requests option calculations for the symbol and prints up to a limit of records, counting those
 * without a display name separately as ignored. The data handler counts with Interlocked; once the
 * display count reaches _maxToDisplay it sets _done, which ends Run's 30-second wait, and the dead
 * handler sets it as well. Run then prints both counters before leaving the using block.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.OptionServer;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// prices for option serveras all options for a given root symbol
	/// </summary>
	internal class OptionServerCalc : Example
	{
        /// <summary>
        /// With 20, records counted 1 through 19 are printed and the 20th and later only set _done.
        /// </summary>
        const long _maxToDisplay = 20;
        /// <summary>
        /// Counts every named record, including those past the limit that are not printed, so the
        /// summary can exceed 19; for example 25 named records give 19 lines and "DISPLAYED 25".
        /// </summary>
        long _numDisplayed;
        long _numIgnored;
        AutoResetEvent _done = new AutoResetEvent(false);

        public OptionServerCalc() : base("OptionServer", "Request and Updates for Option Calculation", ExampleCategory.MarketData, needsMarketDataConnectivity: true) { }

		protected override void Run(ToolkitApp app)
		{
            // Both counters are reset per run so the summary reflects only this run.
            _numDisplayed = 0;
            _numIgnored = 0;
            
			using (OptionServerTable optionServerTable = new OptionServerTable(app))
			{
                optionServerTable.WantData(optionServerTable.TqlForOptionsCalc(_symbol, null), wantInitial: true, wantDead: true);
                optionServerTable.OnData += this.lq_OnData;
				optionServerTable.OnDead += this.lq_OnDead;
                optionServerTable.Start();

                if (!WaitAny(30000, _done))
                    this.WriteLine("(TIMED OUT OR STOPPED BEFORE {0} TRADES RECEIVED.)", _maxToDisplay);

                this.WriteLine("DISPLAYED {0} TRADES AND IGNORED {1} QUOTES", _numDisplayed, _numIgnored);
            }

            this.WriteLine("DONE.");
        }

        private void lq_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED.");
            _done.Set();
        }

        private void lq_OnData(object sender, DataEventArgs<OptionServerRecord> args)
        {
	        foreach (OptionServerRecord record in args)
	        {
                // can happen
                if (record.DispName == null)
                {
                    // Records without a display name go to the ignored count and are skipped
                    // before the display count is touched.
                    Interlocked.Increment(ref _numIgnored);
                    continue;
                }

                // Increment returns the new count, so the check compares the count including this
                // record.
                if (Interlocked.Increment(ref _numDisplayed) >= _maxToDisplay)
                {
                    _done.Set();
                    continue;
                }

				// Prints name, implied volatility, premium, delta, gamma, theta, vega, model,
				// strike, underlier symbol and underlier price in that order.
				this.WriteLine("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}", 
                               record.DispName, record.ImpliedVol, record.Premium, 
                               record.Delta, record.Gamma, record.Theta, record.Vega,
                               record.Model, record.StrikePrice, record.UnderSym, record.UnderlierPrice);
	        } // foreach
        } // lq_OnData()

    } // class OptionServerCalc
} // namespace MitaTiaApiQuickStart.Examples

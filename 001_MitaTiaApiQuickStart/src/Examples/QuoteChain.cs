/*
 * Requests the derivative chain for the symbol, prints the first records' names and descriptions,
 * then reports how many were left out. The handler counts every record with Interlocked, prints
 * those whose new count is below _maxToPrint, and sets _evtGotData after each batch; Run reads the
 * count with Interlocked.Read once the wait is released.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.QuoteChain;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// find derivatives for a given root symbol
	/// </summary>
	internal class QuoteChain : Example
	{
        /// <summary>
        /// Initialised once per instance, not reset in Run.
        /// </summary>
        long _numReceived = 0;
        AutoResetEvent _evtGotData = new AutoResetEvent(false);
        long _maxToPrint = 10;

        public QuoteChain() : base("QuoteChain", "request derivatives for a given root", ExampleCategory.MarketData, true) { }
			
        protected override void Run(ToolkitApp app)
		{
			using (QuoteChainTable cache = new QuoteChainTable(app))
			{
                // See QuoteChain TQL Reference Guide for attributes and available criteria
				cache.WantData(cache.TqlForChain(_symbol, null), wantInitial: true, wantDead: false);
				cache.OnQuoteChain += this.table_OnQuoteChain;
				cache.OnDead += this.table_OnDead;
                cache.Start();

                int TIMEOUT = 10000;
				if (WaitAny(TIMEOUT, _evtGotData))
                {
                    var n = Interlocked.Read(ref _numReceived);
                    // With 25 records and a limit of 10, counts 1 through 9 print and the message
                    // reports 25 - 10 = 15.
                    if (n >= _maxToPrint)
                        this.WriteLine("--- {0} RECORDS OMITTED ---", n - _maxToPrint);
                }
            }

            this.WriteLine("DONE");
        }

		void table_OnDead(object sender, EventArgs e)
		{
            this.WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
		}

		void table_OnQuoteChain(object sender, DataEventArgs<QuoteChainRecord> e)
		{
            foreach (QuoteChainRecord record in e)
            {
                // Increment returns the new count, so records counted 1 through 9 are printed with
                // a limit of 10.
                if (Interlocked.Increment(ref _numReceived) < _maxToPrint)
                {
					this.WriteLine("{0}\t{1}", record.DispName, record.SymbolDesc);
                }
            } // foreach
			
            // Setting after the first batch releases Run, so the omitted count covers only records
            // counted by the time Run reads it.
            _evtGotData.Set();
        } // table_OnQuoteChain()		
    } // class QuoteChain
} // namespace MitaTiaApiQuickStart.Examples

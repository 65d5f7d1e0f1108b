/*
 * Subscribes to regional bid, ask and trade data for the symbol across a fixed list of exchange
 * codes and prints trade records until a limit is reached, the connection dies, or 30 seconds
 * pass. The data handler keeps only records with a trade price, counts them with Interlocked, and
 * builds one line from the trade, bid and ask parts whose values are non-zero. Both handlers end
 * Run's wait by setting _done.
 */
using System;
using System.Text;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Regional;

namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// Bid, ask, and trade for symbol from all exchanges
    /// </summary>
    internal class RegionalOneSymbol : Example
    {
        /// <summary>
        /// With 20, records counted 1 through 19 are printed and the 20th and later only set _done.
        /// </summary>
        const long _maxToDisplay = 20;
        long _numDisplayed;
        readonly AutoResetEvent _done = new AutoResetEvent(false);

        public RegionalOneSymbol() : base("Regional", "request and watch level1", ExampleCategory.MarketData, needsMarketDataConnectivity: true) { }

        protected override void Run(ToolkitApp app)
        {
            // Reset per run so an earlier run's count does not shorten this one.
            _numDisplayed = 0;

            using (RegionalTable regionalTable = new RegionalTable(app))
            {
                // See Level II TQL Reference Guide for attributes and available criteria

                // request bid, ask, trade for all exchanges
                var filter = new[] { "A", "B", "C", "D", "E", "I", "J", "K", "M", "N", "P", "Q", "W", "X", "Y", "Z" };
                // The sixteen codes in filter are passed as they are to TqlForBidAskTrade along
                // with the symbol.
                regionalTable.WantData(regionalTable.TqlForBidAskTrade(_symbol, null, filter), wantInitial: true, wantDead: true);
                regionalTable.OnRegional += this.lq_OnData;
                regionalTable.OnDead += this.lq_OnDead;
                regionalTable.Start();

                if (!WaitAny(30000, _done))
                    this.WriteLine("TIMED OUT OR STOPPED BEFORE {0} UPDATES RECEIVED.", _maxToDisplay);
            }

            this.WriteLine("DONE.");
        }

        private void lq_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED.");
            _done.Set();
        }

        private void lq_OnData(object sender, DataEventArgs<RegionalRecord> args)
        {
            foreach (RegionalRecord record in args)
            {
                // display trades only
                if (record.RegionalTrdprc1 != null)
                {
                    // Only records with a trade price are counted, so bid-only or ask-only records
                    // never use up the limit.
                    if (Interlocked.Increment(ref _numDisplayed) >= _maxToDisplay)
                    {
                        _done.Set();
                        continue;
                    }

                    // Each part is added only when its value is present and non-zero; a non-zero
                    // trade with a zero bid and non-zero ask prints only the trade and ask parts.
                    StringBuilder b = new StringBuilder();
                    if (record.RegionalTrdprc1 != null)
                        if (record.RegionalTrdprc1.Value.DecimalValue != 0M)
                            b.AppendFormat("[trade {0}@{1}] ", record.RegionalTrdvol1, record.RegionalTrdprc1);
                    if (record.RegionalBid != null)
                        if (record.RegionalBid.Value.DecimalValue != 0M)
                            b.AppendFormat("[{0} bid {1}@{2}] ", record.RegionalBidexid, record.RegionalBidsize, record.RegionalBid);
                    if (record.RegionalAsk != null)
                        if (record.RegionalAsk.Value.DecimalValue != 0M)
                            b.AppendFormat("[{0} ask {1}@{2}]", record.RegionalAskexid, record.RegionalAsksize, record.RegionalAsk);
                    // A trade record whose prices are all zero or missing still counts and prints
                    // an empty line.
                    this.WriteLine("{0}", b);
                } // if
            } // foreach
        } // lq_OnData()
    } // class RegionalOneSymbol
} // namespace MitaTiaApiQuickStart.Examples

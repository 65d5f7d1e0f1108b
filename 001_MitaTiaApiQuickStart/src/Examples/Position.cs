/*
 * Requests today's positions from a PositionTable with initial data only and prints account
 * identifiers, symbol, and intraday long and short positions for each record. The handler sets
 * _evtGotData after printing, whether the batch is empty or not, and the dead handler sets it as
 * well, so Run's 10-second wait ends on whichever comes first.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Position;

namespace MitaTiaApiQuickStart.Examples
{
    internal class Position : Example
    {
        /// <summary>
        /// Released by the first position batch or by a dead connection.
        /// </summary>
        readonly AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public Position() : base("Position", "request today's broken down positions", ExampleCategory.OrderEntry) { }

        protected override void Run(ToolkitApp app)
        {
            using (PositionTable cache = new PositionTable(app))
            {
                // See Position TQL Reference Guide for attributes and available criteria

                cache.WantData(cache.TqlForPositions(), wantInitial: true, wantDead: false);
                // Handlers are attached after WantData but before Start.
                cache.OnPosition += new EventHandler<DataEventArgs<PositionRecord>>(table_OnPosition);
                cache.OnDead += new EventHandler<EventArgs>(table_OnDead);
                cache.Start();

                WaitAny(10000, _evtGotData);
            }

            this.WriteLine("DONE");
        }

        void table_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
        }

        void table_OnPosition(object sender, DataEventArgs<PositionRecord> e)
        {
            // An empty batch is reported as no positions rather than printing nothing.
            if (e.Count == 0)
            {
                this.WriteLine("GOT NO POSITIONS FOR TODAY");
            }
            else
            {
                this.WriteLine("GOT TODAY'S POSITIONS");
                foreach (PositionRecord record in e)
                {
                    // The account is printed as Bank.Branch.Customer.Deposit.
                    this.WriteLine("  --> {0}.{1}.{2}.{3}", record.Bank, record.Branch, record.Customer, record.Deposit);
                    this.WriteLine("      Symbol {0}, AcctType {1}", record.DispName, record.AcctType);
                    // Each side is printed as quantity@average price.
                    this.WriteLine("      Intraday Long = {0}@{1}", record.Longpos, record.AverageLong);
                    this.WriteLine("      Intraday Short = {0}@{1}", record.Shortpos, record.AverageShort);
                } // foreach
            } // else if got data

            // Set after every batch, including empty ones, so the first batch ends the wait.
            _evtGotData.Set();
        } // table_OnPosition()
    } // class Position
} // namespace MitaTiaApiQuickStart.Examples

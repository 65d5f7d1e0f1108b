/*
 * Requests static data for the symbol from a SecurityTable and prints the symbol, company name and
 * shares outstanding of each record, returning after the first batch. The data handler and the
 * dead handler both set _evtGotData, which ends Run's 10-second wait.
 */
using System;
using System.Threading;

using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Security;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// request static data
	/// </summary>
    internal class Security : Example
    {
        /// <summary>
        /// Released by the first data batch or by a dead connection.
        /// </summary>
        readonly AutoResetEvent _evtGotData = new AutoResetEvent(false);

        public Security() : base("Security", "request static data", ExampleCategory.MarketData, true) { }

        protected override void Run(ToolkitApp app)
        {
            using (SecurityTable cache = new SecurityTable(app))
            {
                // See Security TQL Reference Guide for attributes and available criteria
                cache.WantData(cache.TqlForStaticData(_symbol), wantInitial: true, wantDead: false);
                // Handlers are attached after WantData but before Start.
                cache.OnSecurity += this.table_OnSecurity;
                cache.OnDead += this.table_OnDead;
                cache.Start();

                // The result is not checked; a timeout and a received batch both lead to DONE.
                WaitAny(10000, _evtGotData);
            }

            this.WriteLine("DONE");
        }

        private void table_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
        }

        private void table_OnSecurity(object sender, DataEventArgs<SecurityRecord> e)
        {
            foreach (SecurityRecord record in e)
            {
                this.WriteLine("Symbol: {0}", record.DispName);
                this.WriteLine("Company Name: {0}", record.CompanyName);
                this.WriteLine("Shares Outstanding: {0}", record.SharesOut);
            }

            // Set after the whole batch is printed, so Run does not dispose the table while this
            // batch is being written.
            _evtGotData.Set();
        } // table_OnSecurity()
    } // class Security
} // namespace MitaTiaApiQuickStart.Examples

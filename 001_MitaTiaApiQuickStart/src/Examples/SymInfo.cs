/*
 * Requests static data for the symbol from a SymInfoTable and prints the display name of each
 * record, returning after the first batch. The data handler and the dead handler both set
 * _evtGotData, ending Run's 10-second wait.
 */
using System;
using System.Threading;

using MitaTia.Api.Application;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.SymInfo;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// request static data
	/// </summary>
	internal class SymInfo : Example
	{
        /// <summary>
        /// Released by the first data batch or by a dead connection.
        /// </summary>
        readonly AutoResetEvent _evtGotData = new AutoResetEvent(false);
        
        public SymInfo() : base("SymInfo", "request static data", ExampleCategory.MarketData, true) { }

        protected override void Run (ToolkitApp app)
        {
            using (SymInfoTable cache = new SymInfoTable(app))
            {	
                // See SymInfo TQL Reference Guide for attributes and available criteria
                cache.WantData(cache.TqlForStaticData(_symbol), wantInitial: true, wantDead: false);
                // Handlers are attached after WantData but before Start.
                cache.OnSymInfo += this.table_OnSymInfo;
                cache.OnDead += this.table_OnDead;
                cache.Start();

                // The result is not checked; timeout and data both lead to DONE.
                WaitAny(10000, _evtGotData);
            }

            this.WriteLine("DONE");
        }

        private void table_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");
            _evtGotData.Set();
        }

        private void table_OnSymInfo(object sender, DataEventArgs<SymInfoRecord> e)
		{
            foreach (SymInfoRecord record in e)
            {
                this.WriteLine("Symbol: {0}", record.DispName);
            }
			
            // Set once per batch after printing, so an empty batch also ends the wait.
            _evtGotData.Set();
        } // table_OnSymInfo()
    } // class SymInfo
} // namespace MitaTiaApiQuickStart.Examples

/*
 * Subscribes to news headlines without initial data, keeps the first one that arrives, then asks
 * the same table for that headline's story and prints it. Run and the handlers coordinate through
 * _headline and two AutoResetEvents: the headline handler stores the first record and signals, Run
 * then issues the story request, and the story handler signals after printing. The dead handler
 * signals both events so neither wait has to run its full 10 seconds.
 */
using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.News;

namespace MitaTiaApiQuickStart.Examples
{
	/// <summary>
	/// receive and display a few headlines, and then request and display a story
	/// </summary>
	internal class NewsHeadlinesAndStory : Example
	{
        /// <summary>
        /// First headline received, null until then; Run checks it to tell a real headline from a
        /// dead signal.
        /// </summary>
        NewsRecord _headline;
        AutoResetEvent _gotHeadline = new AutoResetEvent(false);
        AutoResetEvent _gotStory = new AutoResetEvent(false);

        public NewsHeadlinesAndStory() : base("News", "watch headlines and request a story", ExampleCategory.MarketData, needsMarketDataConnectivity: true) { }

        protected override void Run(ToolkitApp app)
		{
            // Cleared per run so the headline handler accepts a new first headline.
            this._headline = null;

            using (NewsTable table = new NewsTable(app))
			{
                table.WantData(table.TqlForHeadlines(), wantInitial: false, wantDead: true);
				table.OnHeadline += this.cache_OnHeadline;
                table.OnStory += this.cache_OnStory;
                table.OnDead += this.cache_OnDead;
                table.Start();
                this.WriteLine("WAITING FOR FIRST HEADLINE...");

                // The null check is needed because the dead handler also sets _gotHeadline without
                // storing a headline.
                if (WaitAny(10000, _gotHeadline) && _headline != null)
	            { 
                    // got a headline; request the story
                    this.WriteLine("HEADLINE RECEIVED, REQUESTING STORY...");
                    // A second WantData on the already started table asks for the story of the
                    // stored headline, with initial data and without dead notices.
                    table.WantData(table.TqlForStory(_headline), wantInitial: true, wantDead: false);
                    // wait for the story to arrive
                    WaitAny(10000, _gotStory);
                }

                this.WriteLine("DONE.");
            }
        }

        private void cache_OnDead(object sender, EventArgs e)
        {
            this.WriteLine("CONNECTION FAILED");

            // unblock the wait condition
            _gotHeadline.Set();
            _gotStory.Set();
        }

        private void cache_OnHeadline(object sender, DataEventArgs<NewsRecord> e)
        {
            foreach (var record in e)
            {
                // Once a headline is stored, the rest of this batch and all later batches are
                // ignored, so only one headline is printed.
                if (_headline != null)
                    break;
                this.WriteLine("{0}", record.NewsHeadline);
                _headline = record;
                _gotHeadline.Set();
	        }
        }

        private void cache_OnStory(object sender, DataEventArgs<NewsRecord> e)
        {
            foreach (var record in e)
	        {
                this.WriteLine("{0}", record.NewsStory);
                // Set once per record; on an AutoResetEvent repeated sets before the wait collapse
                // into one release.
                _gotStory.Set();
	        }
        }
    }
}

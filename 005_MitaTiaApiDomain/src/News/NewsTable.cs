/*
 * Builds TQL query strings for the NEWS table on the NEWSSRV service and turns incoming data
 * blocks into typed NewsRecord events. TqlForHeadlines needs no input. TqlForStory takes a record,
 * such as one taken from a headline reply, and filters on its source, page, date, time and count.
 * RaiseOnData sorts each reply into OnHeadline or OnStory.
 */
namespace MitaTia.Api.Domain.News
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class NewsTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<NewsRecord>> OnHeadline;
        public event EventHandler<DataEventArgs<NewsRecord>> OnStory;

        public NewsTable(ToolkitApp app)
            : base(app, "NEWSSRV", "NEWS", null)
        {
        }

        public string TqlForHeadlines()
        {
            return "NEWS;6008,1748,1725,1028,1029,20900;";
        }

        public string TqlForStory(NewsRecord rec)
        {
            if (rec == null) throw new ArgumentNullException("rec");
            // NewsDate and NewsTime must both have values, or .Value throws
            // InvalidOperationException before any string is built. Month and day are not padded
            // but time parts are, so month 7, day 3 and time 9:05:07 give '7/3/' followed by the
            // year, and '09:05:07'. A null NewsCount becomes an empty string between the quotes.
            return string.Format("NEWS;6008,6010,1725,1028,1748,1029,20900;1725='{0}',1028='{1}',1748='{2}/{3}/{4}',1029='{5:00}:{6:00}:{7:00}',20900='{8}'",
                                 rec.NewsSource,
                                 rec.NewsPage,
                                 rec.NewsDate.Value.Month,
                                 rec.NewsDate.Value.Day,
                                 rec.NewsDate.Value.Year,
                                 rec.NewsTime.Value.Hours,
                                 rec.NewsTime.Value.Minutes,
                                 rec.NewsTime.Value.Seconds,
                                 rec.NewsCount);
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            // A one-row block may be a story or a lone headline, and whether NEWS_STORY came back
            // tells them apart. Any other row count, zero included, is raised as one headline
            // event built from the whole block.
            if (block.Count == 1)
            {
                // story
                var rec = new NewsRecord(block[0]);
                if (rec.NewsStory == null)
                {
                    this.OnHeadline.Raise(this, new DataEventArgs<NewsRecord>(rec, isRequestData, item));
                }
                else
                {
                    this.OnStory.Raise(this, new DataEventArgs<NewsRecord>(rec, isRequestData, item));
                }
            }
            else
            {
                this.OnHeadline.Raise(this, new DataEventArgs<NewsRecord>(block, isRequestData, item));
            }
        }

    }
}

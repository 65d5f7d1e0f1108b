/*
 * Holds one news row from the NEWSSRV feed as typed properties, each tagged by MapField with the
 * column it maps to. NewsTable builds one from the first row of a single-row block and checks
 * NewsStory to decide which event it raises.
 */
namespace MitaTia.Api.Domain.News
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class NewsRecord : ExtensibleRecord
    {
        public NewsRecord(IRow row)
            : base(row)
        {
        }

        public NewsRecord()
            : base()
        {

        }

        [MapField("NEWS_HEADLINE")]
        public string NewsHeadline { get; set; }

        [MapField("NEWS_DATE")]
        public DateTime? NewsDate { get; set; }

        [MapField("NEWS_SOURCE")]
        public string NewsSource { get; set; }

        [MapField("NEWS_PAGE")]
        public string NewsPage { get; set; }

        [MapField("NEWS_TIME")]
        public TimeSpan? NewsTime { get; set; }

        [MapField("NEWS_COUNT")]
        public int? NewsCount { get; set; }

        /// <summary>
        /// A null NewsStory makes NewsTable.RaiseOnData send a single-row block to OnHeadline
        /// instead of OnStory.
        /// </summary>
        [MapField("NEWS_STORY")]
        public string NewsStory { get; set; }

    }
}

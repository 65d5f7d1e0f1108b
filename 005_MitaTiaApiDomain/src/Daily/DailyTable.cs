using System;
using System.Text;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Daily
{
    /// <summary>
    /// From the MitaTia Manual: "Retrieves minute data for the specified security for a specified timeframe.
    /// Data is in 1-, 2-, 5-, 15-, or 30-minute bars as well as hourly, daily, weekly and monthly bars"
    /// </summary>
    /// <remarks>
    /// The DAILY table MINUTE attribute seems to flagrantly refuse to work when advising on it. Instead
    /// of JavaMitaTia's simple block concept, use of DAILY minute data must be asynchronous; advise on
    /// the table, and then request custom ticks tables for the symbol. By default MitaTia4 only seems
    /// to support 10 concurrent minute requests, you may wish to increase that limit via the MitaTia
    /// SDK (environment variables). It is recommended to request minute data incrementally, e.g. for
    /// the previous five sessions, but not if continuous data is required. To that end, if a bar is
    /// requested when the market is open, the most recent bar will be incomplete and will be corrected
    /// on the next bar.
    /// </remarks>
    public class DailyTable: MimedorTable
    {
        /// <summary>
        /// Supported DAILY bar intervals
        /// </summary>
        public enum BarInterval
        {
            /// <summary>
            /// Daily bars
            /// </summary>
            Daily = 0,
            /// <summary>
            /// Weekly bars
            /// </summary>
            Weekly = 1,
            /// <summary>
            /// Monthly bars
            /// </summary>
            Monthly = 2
        }

        /// <summary>
        /// Eventhandler to receive updated data from this DailyTable.
        /// </summary>
        public event EventHandler<DataEventArgs<DailyRecord>> OnDaily;

        /// <summary>
        /// Construct a DAILY table
        /// </summary>
        /// <param name="app">The Toolkit context</param>
        /// <param name="machine">Optional machine name of the MQ (if cross-machine), unneccessary if setting the DataQueue IP on the app.</param>
        /// <param name="service">The service name, defaults to TA_SRV. Be sure to set <paramref name="machine"/> appropriately.</param>
        public DailyTable(ToolkitApp app, string machine = null, string service = "TA_SRV")
            : base(app, service, "LIVEQUOTE", machine)
        {}

        /// <summary>
        /// Raise OnDaily event handlers
        /// </summary>
        /// <param name="item">Item (the tql string)</param>
        /// <param name="block">The data block to parse for DailyRecords</param>
        /// <param name="isRequestData">True if results result from a request, false if items are updates (never true)</param>
        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            // The item passed on is the tql string. Handlers can use it to tell apart the results
            // of several daily requests running at the same time.
            OnDaily.Raise(this, new DataEventArgs<DailyRecord>(block, isRequestData, item));
        }

        /// <summary>
        /// Construct a TQL string for Daily Bar Searches
        /// </summary>
        /// <param name="symbol">The prefixed symbol to search for results on, e.g. `FX/EURUSD`</param>
        /// <param name="interval">Data interval interval</param>
        /// <param name="stopDate">The stop (end) date from inclusive. Defaults to now.</param>
        /// <param name="daysBack">The number of days to search. Defaults to 60.</param>
        /// <param name="requestId">Optional request ID of choice.</param>
        public string TqlForDailyBars(string symbol, BarInterval interval, DateTime? stopDate, int? daysBack, int? requestId = null)
        {
            // A missing stop date means the current local time. Only its date part is used below.
            if (!stopDate.HasValue)
                stopDate = DateTime.Now;

            // Formats the stop date as zero-padded yyyy/MM/dd, for example 2024/03/07, using
            // numbers rather than the culture's date format.
            var stopDateString = String.Format("{0:0000}/{1:00}/{2:00}",
                                               stopDate.Value.Year, stopDate.Value.Month, stopDate.Value.Day);
            // A missing daysBack means 60 days. The value goes into the query unchecked, so zero
            // or a negative number is sent as it is.
            if (!daysBack.HasValue)
                daysBack = 60;
            
            var sb = new StringBuilder();
            // The interval is written as its enum number: Daily 0, Weekly 1, Monthly 2.
            // Renumbering BarInterval would change the queries that are sent. For symbol
            // "FX/EURUSD", stop date 2024/03/07, default days and Daily, the text after the what
            // clause is 1003='FX/EURUSD',9008='2024/03/07',9004=60,9005=0.
            sb.AppendFormat("DAILY;{0};1003='{1}',9008='{2}',9004={3},9005={4}",
                WhatClause, symbol, stopDateString, daysBack, (int)interval);

            // The request ID field is added only when an ID is given, so without one no 9039 entry
            // appears in the query.
            if (requestId.HasValue)
                sb.AppendFormat(",9039={0}", requestId);
            
            return sb.ToString();
        }
    }
}

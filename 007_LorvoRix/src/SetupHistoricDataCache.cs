/*
 * Holds settings for requesting and laying out historic bar data as public fields with defaults,
 * and rounds a time up to the start of a bar. The date and time defaults are taken from today's
 * date when an instance is created.
 */
using System;
using System.Collections.Generic;

namespace LorvoRix
{
    public class SetupHistoricDataCache
    {
        public int BarIntervals = 1;
        public int DaysBack = 200;
        public int RowsToShow = 200;
        public int nTotalRawRows = 200;
        public bool StartBarAtOpen = true;
        public DateTime EndDay = DateTime.Today;
        public DateTime StartTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
        public DateTime EndTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 30, 0);
        public string DataPeriod = "Daily";
        public bool bOrientVerticle = true;
        public bool bUseCellReference = true;
        public bool bUpperCaseSymbol = true;
        public DateTime StartDay = DateTime.Today;
        public bool bShowBarNumbers = true;
        public bool IncludeIrrTrades;
        public string DataKey = "Bar Number";
        public string SortKey = "Ascending Order";
        public bool ExcludeBarsWithNoVolume;
        public bool doTimeBound;
        public bool bDateBound;
        public bool bShowPrePostData;

        public DateTime StartBar(DateTime time)
        {
            DateTime start = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
            TimeSpan diff = time - start;
            // Seconds and milliseconds are dropped here, so 9:30:45 counts as 570 minutes and
            // stays at 9:30.
            double mins = diff.Hours * 60 + diff.Minutes;
            // round up
            int new_mins = (int)(BarIntervals * Math.Ceiling(mins / BarIntervals));
            start = start.AddMinutes(new_mins);

            return start;
        }

        public List<string> SymbolList = new List<string>();
        public List<string> ColumnList = new List<string> { "Date", "Open", "High", "Low", "Close", "Volume" };
    }
}

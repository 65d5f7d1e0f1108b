/*
 * Builds time-and-sales queries against the LIVECHART table on TA_SRV and raises OnTick with each
 * reply block typed as TicksRecord. TqlForTimeAndSales starts from the symbol filter and appends
 * each optional condition only when its argument has a value, so unset arguments add nothing to
 * the string.
 */
namespace MitaTia.Api.Domain.Ticks
{
    using System;
    using System.Text;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class TicksTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<TicksRecord>> OnTick;

        public TicksTable(ToolkitApp app)
            : base(app, "TA_SRV", "LIVECHART", null)
        {
        }

        public string TqlForTimeAndSales(string symbol, DateTime? date, TimeSpan? startTime, TimeSpan? stopTime, int? requestId, params TickType[] tickTypes)
        {
            var whereClause = new StringBuilder();
            // The symbol filter always comes first, and each later clause starts with its own
            // comma, so the optional parts never need separator bookkeeping.
            whereClause.AppendFormat("TICKS;{0};1003='{1}'", this.WhatClause, symbol);
            if (date.HasValue)
            {
                // The year is padded to four digits and month and day to two, so month 7, day 3
                // give '/07/03' after the year.
                whereClause.AppendFormat(",9008='{0:0000}/{1:00}/{2:00}'", date.Value.Year, date.Value.Month, date.Value.Day);
            }
            if (startTime.HasValue)
            {
                // Only the Hours and Minutes components are sent, so 9:05:59 becomes '09:05'; any
                // whole days in the TimeSpan are dropped as well.
                whereClause.AppendFormat(",9009='{0:00}:{1:00}'", startTime.Value.Hours, startTime.Value.Minutes);
            }
            if (stopTime.HasValue)
            {
                whereClause.AppendFormat(",9010='{0:00}:{1:00}'", stopTime.Value.Hours, stopTime.Value.Minutes);
            }
            if (requestId.HasValue)
            {
                whereClause.AppendFormat(",9039={0}", requestId.Value);
            }
            if (tickTypes != null && tickTypes.Length > 0)
            {
                var tickTypesConverted = new string[tickTypes.Length];
                for (int i = 0; i < tickTypesConverted.Length; i++)
                {
                    tickTypesConverted[i] = string.Format("'{0}'", (int)tickTypes[i]);
                }
                // The doubled braces write literal braces, so tick types with integer values 0 and
                // 2 produce ,9020={'0','2'}. A null or empty tickTypes array adds no clause.
                whereClause.AppendFormat(",9020={{{0}}}", string.Join(",", tickTypesConverted));
            }

            return whereClause.ToString();
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnTick.Raise(this, new DataEventArgs<TicksRecord>(block, isRequestData, item));
        }
    }
}

/*
 * Streams LIVEQUOTE rows from the TA_TICKER service and raises OnData with them typed as
 * TickerRecord. TqlForExchange builds the query for every symbol on one exchange.
 */
namespace MitaTia.Api.Domain.Ticker
{
    using System;

    using MitaTia.Api.Application;
    using MitaTia.Api.Data;

    public class TickerTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<TickerRecord>> OnData;

        /// <summary>
        /// When no machine is given, the base receives the literal "&amp;TICKERS&amp;" rather than
        /// null, unlike the other tables here.
        /// </summary>
        public TickerTable(ToolkitApp app, string machine = "&TICKERS&")
            : base(app, "TA_TICKER", "LIVEQUOTE", machine)
        {
        }

        public string TqlForExchange(string exchange)
        {
            return string.Format("LIVEQUOTE;*;6023='{0}',1003='*'", exchange);  // return all items on an exchange
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            this.OnData.Raise(this, new DataEventArgs<TickerRecord>(block, isRequestData, item));
        }
    }
}

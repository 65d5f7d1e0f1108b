using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Ticker
{
    /// <summary>
    /// Pre-defined field set for TICKER
    /// </summary>
    public class TickerRecord : Domain.Livequote.LivequoteRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TickerRecord"/> class.</summary>
        public TickerRecord()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TickerRecord"/> class.</summary>
        /// <param name="row">The data-block row.</param>
        public TickerRecord(IRow row)
            : base(row)
        {
        }
    }
}

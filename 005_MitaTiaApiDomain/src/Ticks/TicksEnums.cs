namespace MitaTia.Api.Domain.Ticks
{
    /// <summary>
    /// BID_ASK_TRADE = BBO as of that event.
    /// </summary>
    public enum BidAskTrade : int
    {
        /// <summary>
        /// These members are not given values, so Bid is 0, Ask is 1, Trade is 2 and Unknown is 3.
        /// Reordering them changes those numbers. These values do not match TickType, where Trade
        /// is 0 and Bid is 1, so one enum cannot be cast to the other.
        /// </summary>
        Bid,
        Ask,
        Trade,
        Unknown
    };
    
    /// <summary>
    /// 0,1,2,3 or 4 = normal tick.
    /// 11 = A tick is deleted (This value removes a tick that has been sent erroneously by the exchanges.)
    /// 12 = A tick has been inserted (Most exchnages send out an error of this nature when a tick needs to be inserted or removed from the list of ordinary trade ticks.)
    /// 44 = irregular delete (the irregular ticks (Form T, Ex change or intermarket sweep orders etc.) erased from the chart.)
    /// 49 = surveillance tick (most sell orders preceding a decimal timer count of 49 are “Form T” ticks or ticks not shown during regular
    /// trading hours. Ticks following a decimal timer count of 49 and preceding a Surveillance tick are regular ticks and should be considered and
    /// displayed highlighted at the 100% intensity level. The purpose Surveillance ticks are sent is to insure that NASDAQ or the
    /// qualified vendor has received and processed and published the pre-market volume data.)
    /// A bold tick is usually the first sale of the day.  You will see many more bold (black) ticks during pre-market if form T trades are being published and displayed.  These ticks (black ticks) are ticks that occurred during an early open or pre market open.  These events cause more irregular ticks to be displayed.
    /// </summary>
    public enum TickType : int
    {
        /// <summary>
        /// The numbers here are the wire codes, so each member must keep its value. The values 0 to
        /// 4 are the normal tick kinds.
        /// </summary>
        Trade = 0,
        Bid = 1,
        Ask = 2,
        RegionalBid = 3,
        RegionalAsk = 4,
        /// <summary>
        /// Deleted and Inserted are correction ticks. A Deleted tick removes a tick the exchange
        /// sent in error, and an Inserted tick adds one back into the trade list.
        /// </summary>
        Deleted = 11,
        Inserted = 12,
        /// <summary>
        /// IrregularDelete removes an irregular tick from the chart. Code 49, the surveillance tick
        /// described above, has no member here, so a cast from the wire will give an unnamed value.
        /// </summary>
        IrregularDelete = 44,
        /// <summary>
        /// The Form T value is 32. It is set apart from the numeric run above and is marked as
        /// deprecated.
        /// </summary>
        FormTTrade = 32 //FormT trades are deprecated, do not use.
    };
}

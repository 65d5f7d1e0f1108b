/*
 * Keeps a live per-market-maker book of bids and asks for one symbol, fed by a MarketMakersTable
 * subscription. Start builds the query, hooks the table's events and starts it once. Each incoming
 * record is classified as setting or clearing its bid side and its ask side, the two dictionaries
 * are updated under a shared lock, and OnMarketMakers is re-raised with those flags. When the
 * table goes dead both sides are emptied before OnDead fires. Bids and Asks hand out sorted
 * snapshot lists, so callers never touch the dictionaries directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MitaTia.Api.Application;
using MitaTia.Api.Exceptions;
using System.Windows.Forms;

namespace MitaTia.Api.Domain.MarketMakers
{
    public class MarketMakersCache : IDisposable
    {
        /// <summary>
        /// Keyed by MktMkrId, so each market maker holds at most one bid entry and one ask entry,
        /// and a later record for the same maker replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, MarketMakersRecord> _bids = new Dictionary<string, MarketMakersRecord>();
        private readonly Dictionary<string, MarketMakersRecord> _asks = new Dictionary<string, MarketMakersRecord>();
        /// <summary>
        /// Guards both dictionaries, since the table's callbacks write them while the Bids and Asks
        /// getters may read them from another thread.
        /// </summary>
        private readonly object _lock = new object(); 

        #region Public Events
        public event EventHandler<MarketMakersCacheEvent> OnMarketMakers;
        public event EventHandler<EventArgs> OnLive;
        public event EventHandler<EventArgs> OnDead; 
        #endregion

        #region ctor, fields, props
        public string Symbol { get { return _symbol; } } private readonly string _symbol;
        public string[] MktSources { get { return _marketSources; } } private readonly string[] _marketSources;
        private readonly ToolkitApp _app;
        private MarketMakersTable _table;

        public MarketMakersCache(ToolkitApp app, string symbol, params string[] marketSources)
        {
            _app = app;
            _symbol = symbol;
            _marketSources = marketSources;
        } 
        #endregion

        public void Start()
        {
            Start(null);
        }


        /// <summary>
        /// Only one start is allowed while the table exists, and a second call throws. The handlers
        /// are attached before _table.Start so that no early callback is missed. A null or empty
        /// source list leaves the market-source clause out of the query.
        /// </summary>
        public void Start(Form form)
        {
            if( _table == null )
            {
                _table = new MarketMakersTable(_app);
                _table.WantData( _table.TqlForQuotes(_symbol, null, _marketSources), true, true, true, false);
                _table.OnDead += _table_OnDead;
                _table.OnLive2 += _table_OnLive;
                _table.OnMarketMakers += _table_OnMarketMakers;
                _table.Start(form);
            }
            else
            {
                throw new ToolkitException("Already started");
            }
        }

        void _table_OnMarketMakers(object sender, DataEventArgs<MarketMakersRecord> e)
        {
            foreach( MarketMakersRecord record in e )
            {
                if( record.MktMkrId != null && record.DispName == _symbol )
                {
                    // A side is set only when its price field is present with a nonzero numerator
                    // and its size field is present and nonzero. It is cleared when the price
                    // field is present but that test fails. If the price field is absent, the side
                    // is left untouched: an update carrying only an ask leaves the stored bid as
                    // it was.
                    bool bidSet = false;
                    bool askSet = false;
                    bool bidCleared = false;
                    bool askCleared = false;

                    if( record.MktMkrBid.HasValue )
                    {
                        bidSet = record.MktMkrBid.Value.Numerator != 0 && record.MktMkrBidsize.HasValue && record.MktMkrBidsize.Value != 0;
                        bidCleared = !bidSet;
                    }
                    if( record.MktMkrAsk.HasValue )
                    {
                        askSet = record.MktMkrAsk.Value.Numerator != 0 && record.MktMkrAsksize.HasValue && record.MktMkrAsksize.Value != 0;
                        askCleared = !askSet;
                    }

                    if( record.QuoteUpdateType.HasValue )
                    {
                        switch( record.QuoteUpdateType.Value )
                        {
                            case ((int)MarketMakersRecord.QuoteUpdateTypeT.Correction):
                                break;
                            case ((int)MarketMakersRecord.QuoteUpdateTypeT.Update):
                                break;
                            // Drop removes both sides whatever prices came with it. Update and
                            // Correction, like every other type, keep the flags computed above.
                            case ((int)MarketMakersRecord.QuoteUpdateTypeT.Drop):
                                // delete
                                bidSet = askSet = false;
                                bidCleared = askCleared = true;
                                break;
                        }
                    }
                    Trace.Assert(!bidSet || !bidCleared);
                    Trace.Assert(!askSet || !askCleared);

                    if( bidSet || askSet || bidCleared || askCleared )
                    {
                        lock( _lock )
                        {
                            // The whole incoming record becomes the entry for that side, and a
                            // clear on a maker with no entry does nothing.
                            if( bidSet ) _bids[record.MktMkrId] = record;
                            if( bidCleared && _bids.ContainsKey(record.MktMkrId) ) _bids.Remove(record.MktMkrId);
                            if( askSet ) _asks[record.MktMkrId] = record;
                            if( askCleared && _asks.ContainsKey(record.MktMkrId) ) _asks.Remove(record.MktMkrId);
                        }
                    }

                    // Raised for every record that matches the symbol, even when no flag is set,
                    // so listeners also see records that changed nothing in the book.
                    OnMarketMakers.Raise(this, new MarketMakersCacheEvent(record, e.Response, bidSet, bidCleared, askSet, askCleared));
                }
            }
        }


        private void _table_OnLive(object sender, EventArgs e)
        {
            OnLive.Raise(this, e);
        }


        /// <summary>
        /// Empties both sides before raising OnDead, so handlers that read Bids or Asks see an
        /// empty book.
        /// </summary>
        private void _table_OnDead(object sender, EventArgs e)
        {
            lock( _lock )
            {
                _bids.Clear();
                _asks.Clear();
            }
            OnDead.Raise(this, e);
        }


        ~MarketMakersCache()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if( _table != null )
            {
                _table.Dispose();
                _table = null;
            }
        }


        /// <summary>
        /// Copies the values under the lock and sorts the copy outside it. The returned list
        /// belongs to the caller, and later updates don't change it.
        /// </summary>
        public List<MarketMakersRecord> Bids
        {
            get
            {
                List<MarketMakersRecord> bids;
                lock( _lock )
                {
                    bids = new List<MarketMakersRecord>(_bids.Values);
                }
                bids.Sort((a, b) => Compare(a, b, true));
                return bids;
            }
        }


        public List<MarketMakersRecord> Asks
        {
            get
            {
                List<MarketMakersRecord> asks;
                lock( _lock )
                {
                    asks = new List<MarketMakersRecord>(_asks.Values);
                }
                asks.Sort((a, b) => Compare(a, b, false));
                return asks;
            }
        }


        /// <summary>
        /// Bids sort by price from high to low and asks from low to high, with a missing price
        /// counting as zero. Ties go to the earlier side time, with a missing time counting as
        /// zero, and then to String.Compare of MktMkrId. For example, bids at 10.50 and 10.25 list
        /// 10.50 first, while asks list them the other way. Two asks at 10.25 timed 09:30 and 09:31
        /// list 09:30 first.
        /// </summary>
        private static int Compare(MarketMakersRecord a, MarketMakersRecord b, bool bids)
        {
            int rc = 0;
            if( rc == 0 )
            {
                if( bids )
                {
                    var aPrice = a.MktMkrBid.HasValue ? a.MktMkrBid.Value.DecimalValue : decimal.Zero;
                    var bPrice = b.MktMkrBid.HasValue ? b.MktMkrBid.Value.DecimalValue : decimal.Zero;
                    rc = -decimal.Compare(aPrice, bPrice);
                }
                else
                {
                    var aPrice = a.MktMkrAsk.HasValue ? a.MktMkrAsk.Value.DecimalValue : decimal.Zero;
                    var bPrice = b.MktMkrAsk.HasValue ? b.MktMkrAsk.Value.DecimalValue : decimal.Zero;
                    rc = decimal.Compare(aPrice, bPrice);
                }
            }
            if( rc == 0 )
            {
                if( bids )
                {
                    var aTime = a.MktMkrBidTime.HasValue ? a.MktMkrBidTime.Value : new TimeSpan();
                    var bTime = b.MktMkrBidTime.HasValue ? b.MktMkrBidTime.Value : new TimeSpan();
                    rc = TimeSpan.Compare(aTime, bTime);
                }
                else
                {
                    var aTime = a.MktMkrAskTime.HasValue ? a.MktMkrAskTime.Value : new TimeSpan();
                    var bTime = b.MktMkrAskTime.HasValue ? b.MktMkrAskTime.Value : new TimeSpan();
                    rc = TimeSpan.Compare(aTime, bTime);
                }
            }
            if( rc == 0 )
            {
                rc = String.Compare(a.MktMkrId, b.MktMkrId);
            }
            return rc;
        }


        /// <summary>
        /// Carries the record that triggered the notification plus the four flags worked out in
        /// _table_OnMarketMakers. A listener can tell from them whether each side was stored,
        /// removed or left alone.
        /// </summary>
        public class MarketMakersCacheEvent : DataEventArgs<MarketMakersRecord>
        {
            public bool BidSet { get; private set; }
            public bool AskSet { get; private set; }
            public bool BidCleared { get; private set; }
            public bool AskCleared { get; private set; }

            public MarketMakersCacheEvent(MarketMakersRecord x, bool response, bool bidSet, bool bidCleared, bool askSet, bool askCleared)
                : base(x, response, "")
            {
                BidSet = bidSet;
                BidCleared = bidCleared;
                AskSet = askSet;
                AskCleared = askCleared;
            }
        }
    }
}

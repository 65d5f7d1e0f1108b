/*
 * Holds one process-wide cache with three record books for orders, positions and balances, created
 * by the first Start call. Each topic is mapped to a book by its type, and registration, change
 * polling and status polling fan out over all three books. Construction also initialises the data
 * API with this cache and starts a timer that logs memory use and book sizes. Static helpers
 * supply a default cell string for each field id and format field values behind a type prefix.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using MitaTia.Api.Data;

namespace ApiProxy.Rtd
{
    /// <summary>
    /// Holds the order, position and balance record books
    /// and routes topics to the matching book.
    /// </summary>
    [ComVisible(false)]
    public class DataCache
    {
        private static readonly object _instanceLock = new object();

        private readonly DataCacheRecordBook[] _newBooks;
        private readonly MyApi _api;
        /// <summary>
        /// Kept in a field so the timer stays referenced for the cache's lifetime.
        /// </summary>
        private Timer _timer;

        public static DataCache Instance { get; private set; }

        private DataCache()
        {
            NewOrderBook = new DataCacheRecordBook("OrderBook");
            NewPositionBook = new DataCacheRecordBook("PositionBook");
            NewBalanceBook = new DataCacheRecordBook("BalanceBook");
            _newBooks = new DataCacheRecordBook[] { NewOrderBook, NewPositionBook, NewBalanceBook };

            _api = new MyApi();
            _api.Init(this);

            Log.Info("DataCache: API Initialized");

            // First report after 60 seconds, then every 10 minutes, on a thread-pool thread.
            _timer = new Timer(ReportBookSize, null, 60 * 1000, 10 * 60 * 1000);
        }

        private void ReportBookSize(object unused)
        {
            var bookSizes = _newBooks.Select(x => string.Format("{0} has {1} records", x.Name, x.NumRecords));
            // GC.GetTotalMemory(true) forces a collection before measuring; both sizes are whole
            // megabytes, e.g. 52,428,800 bytes logs as 50.
            Log.Info("[Memory] DataCache (id={0}): CLR {1}mb, Excel {2}mb, {3}",
                GetHashCode(), GC.GetTotalMemory(true) / (1024 * 1024),
                Process.GetCurrentProcess().PrivateMemorySize64/(1024*1024),
                string.Join(", ", bookSizes));
        }

        public static void Start()
        {
            Log.Info("DataCache: Start");
          
            // Double-checked creation: the unlocked test skips the lock once an instance exists,
            // and the locked test stops two racing callers from both constructing. The (1) and (2)
            // warnings tell which test caught the repeat call.
            if (Instance == null)
            {
                lock (_instanceLock)
                {
                    if (Instance == null)
                    {
                        Instance = new DataCache();
                    }
                    else
                    {
                        Log.Warn("DataCache: Start -- already started (2)");
                    }
                }
            }
            else
            {
                Log.Warn("DataCache: Start -- already started (1)");
            }
        }

        public static bool Started
        {
            get
            {
                return Instance != null;
            }
        }

        /// <summary>
        /// Whether the first balances, positions and orders are all in the books.
        /// </summary>
        internal bool Loaded { get { return _api.Loaded; } }

        internal DataCacheRecordBook NewOrderBook { get; private set; }
        internal DataCacheRecordBook NewPositionBook { get; private set; }
        internal DataCacheRecordBook NewBalanceBook { get; private set; }
        public DataCacheRecordBook GetNewBook(Topic t)
        {
            // Topic types other than Dep2, Pos2 and Ord2 map to no book; the callers below then do
            // nothing.
            switch(t.TopicType)
	        {
                case Topic.TopicTypeT.Dep2: return NewBalanceBook;
                case Topic.TopicTypeT.Pos2: return NewPositionBook;
                case Topic.TopicTypeT.Ord2: return NewOrderBook;
                default: return null;
	        }
        }

        internal string TopicSummary
        {
            get
            {
                return String.Format("Ord={0},Pos={1},Bal={2}",
                      NewOrderBook.NumTopicsRegistered, NewPositionBook.NumTopicsRegistered, NewBalanceBook.NumTopicsRegistered);
            }
        }

        internal void RegisterTopic(Topic topic)
        {
            var b2 = GetNewBook(topic);
            if (b2 != null) b2.RegisterTopic(topic);
        }
        internal void UnregisterTopic(Topic topic)
        {
            var b2 = GetNewBook(topic);
            if (b2 != null) b2.UnregisterTopic(topic);
        }

        internal bool AnyTopicChange
        {
            get
            {
                return _newBooks.Any(book => book.AnyTopicChange);
            }
        }
        internal bool AnyStatusTopics
        {
            get
            {
                return _newBooks.Any(book => book.AnyStatusTopics);
            }
        }

        internal void GetChangedTopics(List<Topic> lst)
        {
            // Appends into the caller's list in order, position, balance order without clearing it
            // first.
            foreach(var b in _newBooks)
            {
                b.GetChangedTopics(lst);
            }
        }

        internal void GetStatusTopics(List<Topic> lst)
        {
            foreach (var b in _newBooks)
            {
                b.GetStatusTopics(lst);
            }
        }

        private static readonly ConcurrentDictionary<int, string> _defaultValues = new ConcurrentDictionary<int, string>();

        public static string GetDefaultValue(int fid)
        {
            //check overrides
            if (fid == 1) return MyApi.OrderState;
            // These overrides are checked before the cache and are never stored in it.
            if (fid == 2) return MyApi.OrderReadyStatus;
            if (fid == 16) return "f!999.99";

            string result;
            // Other ids are resolved once and cached; an unknown id gives "", and a string field
            // gives "" except id 13. Everything else, including id 13, gives "i!0".
            if(!_defaultValues.TryGetValue(fid, out result))
            {
                var fi = FieldInformation.GetFieldInformation(fid, false);
                if(fi == null)
                {
                    result = "";
                }
                else
                {
                    result = fi.Type == FieldType.StringScalar && fi.ID != 13 ? "" : "i!0";
                }
                // Concurrent callers may both compute a value for the same id; they compute the
                // same string, and only the first add is kept.
                _defaultValues.TryAdd(fid, result);
            }
            return result;
        }

        internal static string FormatVal(IField fld)
        {
            // Price and double fields get an "f!" prefix and ints "i!"; e.g. an int field holding
            // 5 becomes "i!5", and other types use the field's own ToString.
            switch(fld.Type)
            {
                case FieldType.PriceScalar: return string.Format("f!{0}", fld.PriceValue.DecimalValue);
                case FieldType.DoubleScalar: return string.Format("f!{0}", fld.DoubleValue);
                case FieldType.IntScalar: return string.Format("i!{0}", fld.IntValue);
                default: return fld.ToString();
            }
        }
    }
}

/*
 * Keeps the records of one book that pass a topic's filter, keyed by record key, together with a
 * queue in arrival order. Replacing a record or dropping one that stops matching marks that queue
 * unreliable. The next read of RecordsInUpdateOrder then rebuilds it by sorting on UpdateIndex. An
 * update counter rises on every accepted change or removal, so readers can compare it between
 * reads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace ApiProxy.Rtd
{
    // Maintains the update order via a queue structure.  The
    // update order is only rebuilt when it's specifically asked
    // for, which is a huge speed improvement in those cases where
    // the desired view is just the default (update) order.
    [ComVisible(false)]
    public class DataCacheFilteredList : DataCacheWatcherList
    {
        private readonly ConcurrentDictionary<string, DataCacheRecord> _records
            = new ConcurrentDictionary<string, DataCacheRecord>();
        private ConcurrentQueue<DataCacheRecord> _recordsInUpdateOrder
            = new ConcurrentQueue<DataCacheRecord>();

        public const int InitialUpdateCount = 0;
        private readonly object _lock = new object();
        private readonly Topic _filter;
        /// <summary>
        /// Changed only through Interlocked.Increment, once per accepted update and once per
        /// removal.
        /// </summary>
        private long _updateCount;
        public bool IndexOrderReliable { get; private set; }
        public bool LastGetUpdateOrderRequiredSort { get; private set; }

      public DataCacheFilteredList(Topic t)
        {
            _filter = t;
            IndexOrderReliable = true; // initially true because it is an empty, sorted list!
        }

        /// <summary>
        /// Returns true when the record passes the filter. A new key is added and queued, while an
        /// existing key is replaced in the map only; the queue still holds the old object, so the
        /// order is flagged for rebuild.
        /// </summary>
        public bool UpdateRecord(DataCacheRecord rec)
        {
            if(DataCacheRecord.Filter(rec, _filter))
            {
                lock(_lock)
                {
                    if(_records.TryAdd(rec.Key, rec))
                    {
                        _recordsInUpdateOrder.Enqueue(rec);
                    } 
                    else
                    {
                        _records[rec.Key] = rec;
                        IndexOrderReliable = false;
                    }
                }
                Interlocked.Increment(ref _updateCount);
                return true;
            }
            DataCacheRecord rec3;
            // A record that no longer passes the filter is removed if present; the count changes
            // only when something was actually removed.
            if(_records.TryRemove(rec.Key, out rec3))
            {
                Interlocked.Increment(ref _updateCount);
                lock(_lock)
                {
                    IndexOrderReliable = false;
                }
            }
            return false;
        }

        public int Count
        {
            get { return _records.Count; }
        }

        public long UpdateCount
        {
            get { return _updateCount; }
        }

        public IEnumerable<DataCacheRecord> Records
        {
            get { return _records.Values; }
        }

        /// <summary>
        /// Each read resets the sort flag, so it reports only whether this particular read rebuilt
        /// the queue.
        /// </summary>
        public IEnumerable<DataCacheRecord> RecordsInUpdateOrder
        {
            get
            {
                lock (_lock)
                {
                    LastGetUpdateOrderRequiredSort = false;
                    if (!IndexOrderReliable)
                    {
                        var sorted = new List<DataCacheRecord>(_records.Values);
                        // Sorts ascending by UpdateIndex; e.g. indexes 7, 3, 5 come out as 3, 5,
                        // 7.
                        sorted.Sort((x, y) => x.UpdateIndex < y.UpdateIndex ? -1 : x.UpdateIndex > y.UpdateIndex ? 1 : 0);
                        // Replaces the queue instead of changing it, so a queue handed out by an
                        // earlier read keeps its old contents.
                        _recordsInUpdateOrder = new ConcurrentQueue<DataCacheRecord>(sorted);
                        LastGetUpdateOrderRequiredSort = true;
                        IndexOrderReliable = true;
                    }

                    return _recordsInUpdateOrder;
                }
            }
        }
    }
}

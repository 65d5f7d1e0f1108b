/*
 * Keeps a sorted copy of the records that three delegates supply (an update count, the records,
 * and the records in update order) and sorts again only when that count changes. GetData does all
 * its work under one lock: it checks the count, rebuilds the sorted list, and then, if a distinct
 * field is asked for, rebuilds a second list that keeps one record per value of that field. The
 * comparer class below gives Distinct its equality and hashing, based on each record's GetVal for
 * the chosen field.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace ApiProxy.Rtd
{
    [ComVisible(false)]
    public class DataCacheSortedFilteredList : DataCacheWatcherList
    {
        readonly Topic        _sort;
        List<DataCacheRecord> _sortedData;
        readonly Func<long>   _fnGetUpdateCount;
        readonly Func<IEnumerable<DataCacheRecord>> _fnGetData;
        readonly Func<IEnumerable<DataCacheRecord>> _fnGetDataInUpdateOrder;
        /// <summary>
        /// Paired with the null check on _sortedData, so the first GetData call always builds the
        /// list.
        /// </summary>
        long                  _lastUpdateCount = -1;
        List<DataCacheRecord> _distinctSortedData = new List<DataCacheRecord>();
        FieldInformation      _distinctTagUsed;
        /// <summary>
        /// Stores the update count the distinct list was built from; when it no longer equals
        /// _lastUpdateCount, the distinct list is stale.
        /// </summary>
        long                  _distinctUpdateCount = -1;
        readonly object       _lock = new object();
        public bool DidSort { get; private set; }

        public DataCacheSortedFilteredList(Topic        topic, 
                                           Func<long>   fnGetUpdateCount, 
                                           Func<IEnumerable<DataCacheRecord>> fnGetData,
                                           Func<IEnumerable<DataCacheRecord>> fnGetDataInUpdateOrder )
        {
            _sort = topic;
            _fnGetUpdateCount = fnGetUpdateCount;
            _fnGetData = fnGetData;
            _fnGetDataInUpdateOrder = fnGetDataInUpdateOrder;
        }

        public List<DataCacheRecord> GetData(FieldInformation distinctTag = null)
        {
            lock (_lock)
            {
                // Only the comparison-sort path sets this to true, so the update-order path and
                // cached results leave it false.
                DidSort = false;

                var curCount = _fnGetUpdateCount();
                if (_sortedData == null || curCount != _lastUpdateCount)
                {
                    // expensive!
                    _lastUpdateCount = curCount;

                    // sort by update order when sorting on the index field, because its more efficient
                    if (_sort.SortFields[0].Field.ID == 12)
                    {
                        // Field 12 is the index that DataCacheRecord fills with a zero-padded
                        // rising counter, so update order already matches its sort order. Only the
                        // first sort field is checked on this path, and Reverse just flips the
                        // list.
                        _sortedData = new List<DataCacheRecord>(_fnGetDataInUpdateOrder());
                        if (_sort.SortFields[0].Reverse)
                            _sortedData.Reverse();
                    }
                    else
                    {
                        _sortedData = new List<DataCacheRecord>(_fnGetData());

                        // Compare checks each sort field in turn and falls back to Key, so records
                        // with equal sort values still get a fixed order.
                        _sortedData.Sort((x, y) => DataCacheRecord.Compare(x, y, _sort));
                        DidSort = true;
                    }
                }

                // we hope to have an efficient way of winnowing the list of distinct tags, but in the
                // worst case reduce to the specified record (e.g., alternative would be O(N**2) search)
                if (distinctTag != null && (!Equals(distinctTag, _distinctTagUsed) || _distinctUpdateCount != _lastUpdateCount))
                {
                    // Distinct keeps the first record for each value in sorted order; for example,
                    // A(x), B(y), C(x) becomes A, B.
                    var distinct = _sortedData.Distinct(new DataCacheRecordComparer() { DistinctTag = distinctTag });
                    _distinctSortedData = new List<DataCacheRecord>(distinct);
                    _distinctTagUsed = distinctTag;
                    _distinctUpdateCount = _lastUpdateCount;
                }
                // only the full list of recs in data that are "distinct" by the given field
                if (distinctTag == null)
                    return _sortedData;
                return _distinctSortedData;
            }
        }
    }

    [ComVisible(false)]
    class DataCacheRecordComparer : IEqualityComparer<DataCacheRecord>
    {
        FieldInformation _distinctTag;

        public FieldInformation DistinctTag { set { _distinctTag = value; } }

        public bool Equals(DataCacheRecord x, DataCacheRecord y)
        {
            // A null record never counts as equal to any record, including another null.
            if (x == null || y == null)
                return false;
            // Records are compared by their formatted GetVal strings, not by the raw field
            // objects.
            return x.GetVal(_distinctTag) == y.GetVal(_distinctTag);
        }

        public int GetHashCode(DataCacheRecord rec)
        {
            if (rec == null)
                return 0;
            var s = rec.GetVal(_distinctTag);
            if (s == null)
                return 0;
            return s.GetHashCode();
        }
    }
}

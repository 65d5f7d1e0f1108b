using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

using MitaTia.Api.Data;
using MitaTia.Api.Application;

namespace ApiProxy.Rtd
{
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Base class for cache where updating is based on a period timer or on demand
    /// </summary>
    [ComVisible(false)]
    public class DataCacheRecordBook
    {
        readonly string _name;
        /// <summary>
        /// While true, changed topics are held back from reporting but keep collecting.
        /// </summary>
        bool _filling;
        protected bool _discardOld;


        /// <summary>
        /// Holds the shared sorted list that a topic reads its rows from.
        /// </summary>
        protected class TopicInfo
        {
            public DataCacheSortedFilteredList Data { get; private set; }

            public TopicInfo(DataCacheSortedFilteredList data)
            {
                Data = data;
            }
        }

        protected readonly ConcurrentDictionary<int, TopicInfo> _topics = new ConcurrentDictionary<int, TopicInfo>();
        protected readonly ConcurrentDictionary<string, DataCacheRecord> _records = new ConcurrentDictionary<string, DataCacheRecord>();
        protected readonly ConcurrentDictionary<string, DataCacheFilteredList> _filters = new ConcurrentDictionary<string, DataCacheFilteredList>();
        readonly ConcurrentDictionary<string, DataCacheSortedFilteredList> _sorts = new ConcurrentDictionary<string, DataCacheSortedFilteredList>();
        protected readonly ConcurrentDictionary<int, Topic> _updatedTopics = new ConcurrentDictionary<int, Topic>();
        readonly ConcurrentDictionary<int, Topic> _statusTopics = new ConcurrentDictionary<int, Topic>();
        public string Name { get { return _name; } }
        /// <summary>
        /// Raised for each record added, after its topics are noted.
        /// </summary>
        public event System.Action<DataCacheRecord> OnItemAdded;
        public int NumRecords { get { return _records.Count; } }

        public DataCacheRecordBook(string name = "Book")
        {
            _name = name;
            var cfg = new ConfigSection("ApiProxy");
            var s = cfg.GetValue("RtdDiscardOld", "N");
            _discardOld = s.ToUpper().StartsWith("Y");
            Log.Info("{0}: RtdDiscardOld={1}", _name, _discardOld);
        }

        private void Trace(string fmt, params object[] args)
        {
            var msg = string.Format(fmt, args);
            Log.Trace("[{0}] {1}", _name, msg);
        }

        public string NumTopicsRegistered
        {
            get { return string.Format("{0}[={1}]", _topics.Count, _filters.Values.Sum(x => x.NumWatchers)); }
        }

        public void RegisterTopic(Topic topic)
        {
            Trace("register topic {0}", topic);
            // Topics with the same FilterTag share one filter list.
            var filter = _filters.GetOrAdd(topic.FilterTag, key =>
            {
                Trace("register filter [{0}]", key);

                return new DataCacheFilteredList(topic);
            });
            filter.AddWatcher(topic);
            // A newly made filter has seen no updates, so it is filled from every cached record.
            if (filter.UpdateCount == 0)
            {
                foreach (var rec in _records.Values)
                    filter.UpdateRecord(rec);
            }

            // The sort list reads the filter live through these delegates rather than copying it.
            var sort = _sorts.GetOrAdd(topic.FilterSortTag, key =>
            {
                Trace("register sort [{0}]", key);

                return
                  new DataCacheSortedFilteredList(topic,
                      () => filter.UpdateCount,
                      () => filter.Records,
                      () => filter.RecordsInUpdateOrder);
            });
            sort.AddWatcher(topic);

            // Registering the same Id again replaces its entry.
            _topics[topic.Id] = new TopicInfo(sort);

            // remember all status topics in case the user does a recalc or something statically
            // added this way, because they are static topics and these never get removed during the
            // process lifetime
            if (topic.Fields.Contains(1))
                _statusTopics[topic.Id] = topic;
            // KLUDGE: legacy macros mostly didn't know what CURRENT_STATUS was, so they use message. we also
            // want to push the update when the message status changes (this will lead to a superscribe with the
            // same topics at several points in the script, but we're going to have to live with that)
            if (topic.Fields.Contains(2))
                _statusTopics[topic.Id] = topic;
        }

        public void UnregisterTopic(Topic topic)
        {
            Trace("unregister topic {0}", topic);

            TopicInfo t;
            _topics.TryRemove(topic.Id, out t);
            Topic x;
            _updatedTopics.TryRemove(topic.Id, out x);
            _statusTopics.TryRemove(topic.Id, out x);

            DataCacheSortedFilteredList sort;
            // The sort is dropped before the filter, and each only once its last watcher is gone.
            if (_sorts.TryGetValue(topic.FilterSortTag, out sort))
            {
                sort.RemoveWatcher(topic);
                if (sort.NumWatchers == 0)
                {
                    Trace("unregister sort [{0}]", topic.FilterSortTag);
                    _sorts.TryRemove(topic.FilterSortTag, out sort);
                }
            }
            DataCacheFilteredList filter;
            if (_filters.TryGetValue(topic.FilterTag, out filter))
            {
                filter.RemoveWatcher(topic);
                if (filter.NumWatchers == 0)
                {
                    Trace("unregister filter [{0}]", topic.FilterTag);
                    _filters.TryRemove(topic.FilterTag, out filter);
                }
            }
        }

        public bool AnyTopicChange
        {
            get { return !_filling && _updatedTopics.Count > 0; }
        }

        public bool AnyStatusTopics
        {
            get { return _statusTopics.Count > 0; }
        }

        public void GetStatusTopics(List<Topic> lst)
        {
            lst.AddRange(_statusTopics.Values.ToList());
        }

        public void GetChangedTopics(List<Topic> lst)
        {
            // Changes are kept, not cleared, while filling, so they are reported after the fill
            // ends.
            if (!_filling)
            {
                foreach (var id in _updatedTopics.Keys)
                {
                    Topic t;
                    if (_updatedTopics.TryRemove(id, out t))
                        lst.Add(t);
                }
            }
        }

        /// <summary>
        /// toggle filling logic. While filling, changed topics are not reported.
        /// </summary>
        /// <param name="filling"></param>
        public void SetInitialFill(bool filling)
        {
            _filling = filling;
        }

        public virtual void AddItem(DataCacheRecord rec)
        {
            // A record with the same Key replaces the older one.
            _records[rec.Key] = rec;

            var tagsSeen = false;
            foreach (var filter in _filters.Values)
            {
                var origUpdateCount = filter.UpdateCount;
                // A true result marks the record as still used by a filter, which stops it being
                // discarded below.
                if (filter.UpdateRecord(rec))
                    tagsSeen = true;
                // Only an actual change to the filter's update count notifies its watchers.
                if (filter.UpdateCount != origUpdateCount)
                {
                    // this could end up happening really of with a lot of duplicate watchers
                    foreach (var topic in filter.Watchers)
                    {
                        topic.NoteUpdate();
                        _updatedTopics[topic.Id] = topic;
                    }
                }
            }
            // it's important to keep the referenced record around so that a changed record is the same record
            // but we don't want to be endlessly remembering OLD records either
            if (_discardOld && !tagsSeen && !rec.Live)
            {
                DataCacheRecord x;
                _records.TryRemove(rec.Key, out x);
            }
            OnItemAdded?.Invoke(rec);
        }

        public virtual DataCacheRecord GetRecord(Topic t, int idx)
        {
            TopicInfo ti;
            if (_topics.TryGetValue(t.Id, out ti))
            {
                var l = ti.Data.GetData(t.DistinctField);
                // An index outside the list or an unknown topic gives null.
                if (idx >= 0 && idx < l.Count)
                    return l[idx];
            }
            return null;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// returns a list of all the rtd order ids in the current columns (primarily used for
        /// instrumentation).
        /// </summary>
        /// <returns></returns>
        public string[] GetRecordActiveIDs()
        {
            var ss = new List<string>();
            foreach (var r in _records)
            {
                var stat = r.Value.GetVal(FieldInformation.GetFieldInformation("CURRENT_STATUS"));
                var id = r.Value.GetVal(FieldInformation.GetFieldInformation(20685));
                if (stat == "LIVE" || stat == "PENDING" || stat == "COMPLETED")
                {
                    // Each ID is listed once even if several records share it.
                    if (ss.Find(s => s == id) == null)
                        ss.Add(id);
                }
            }
            return ss.ToArray();
        }

        /// <summary>
        /// Returns the live dictionary itself, so callers see and can change the cache.
        /// </summary>
        public ConcurrentDictionary<string, DataCacheRecord> GetRecords()
        {
            return _records;
        }
    }
}

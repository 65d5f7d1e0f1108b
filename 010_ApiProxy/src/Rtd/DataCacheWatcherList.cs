/*
 * Tracks the topics watching a list, keyed by Topic.Id. Adding the same id again replaces the
 * earlier entry, so NumWatchers counts distinct ids.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ApiProxy.Rtd
{
    [ComVisible(false)]
    public class DataCacheWatcherList
    {
        readonly ConcurrentDictionary<int, Topic> _topics = new ConcurrentDictionary<int, Topic>();

        public void AddWatcher(Topic t)
        {
            _topics[t.Id] = t;
        }

        public void RemoveWatcher(Topic t)
        {
            Topic x;
            _topics.TryRemove(t.Id, out x);
        }

        public int NumWatchers
        {
            get { return _topics.Count; }
        }

        public IEnumerable<Topic> Watchers
        {
            get { return _topics.Values; }
        }
    }
}

/*
 * Serves real-time values to Excel through the IRtdServer COM interface. A 250 ms timer drives
 * three gated states: run state, then login and permission, then data cache, where each one is
 * evaluated only once the one before it is Ok. After each tick the timer decides whether to call
 * UpdateNotify so that Excel pulls values through RefreshData. Topics connected before everything
 * is ready wait in a pending list, then move into the active maps and are registered with the
 * cache. GetVal turns a topic's type and field into a status string or a cache value, and one lock
 * serializes the timer handler with ConnectData, RefreshData and DisconnectData.
 */
using Microsoft.Office.Interop.Excel;
using CalmeVo.Cache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;

namespace CalmeVo
{
    /// <summary>
    /// ComVisible together with the fixed Guid gives COM a stable class id to create this server
    /// by, so changing the Guid changes the id clients must register.
    /// </summary>
    [ComVisible(true)]
    [Guid("8ab3b9a2-950b-335d-9321-f22cbf259cb9")]
    public class RT : IRtdServer
    {
        /// <summary>
        /// Callback from Excel, stored in ServerStart and cleared in ServerTerminate, and
        /// MaybeFireUpdateEvent only notifies while it is non-null.
        /// </summary>
        IRTDUpdateEvent _updateEvent;

        /// <summary>
        /// Excel calls this once before any topic connects. It keeps the callback and starts the
        /// timer, and returning 1 reports success.
        /// </summary>
        public int ServerStart(IRTDUpdateEvent CallbackObject)
        {
            _updateEvent = CallbackObject;
            // AutoReset makes the timer fire every 250 ms until disposed. Elapsed may run on pool
            // threads, so ticks that overlap are serialized by the lock in OnTimerElapsed.
            _timer = new System.Timers.Timer(250) { AutoReset = true };
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();

            return 1; // OK!
        }

        /// <summary>
        /// Guards every state field and topic collection shared between the timer thread and
        /// Excel's calls.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Init is the default value, so all three state fields start at Init without being
        /// assigned.
        /// </summary>
        enum State { Init, Ok, Stopped, Error };

        /// <summary>
        /// Tick counter, incremented once per tick in MaybeFireUpdateEvent and used for the
        /// every-fourth-tick check and the 2000-tick limit.
        /// </summary>
        int _n;
        System.Timers.Timer _timer;
        /// <summary>
        /// Value GetVal shows while the run state is still Init, or while login is Init and the run
        /// state is Stopped.
        /// </summary>
        const string _startMessage = "start data...";
        State _loginState, _startedState, _cacheState;

        /// <summary>
        /// Set whenever a state changes. The next RefreshData then returns every known topic and
        /// clears it, so status text in cells gets replaced.
        /// </summary>
        bool _updateAll;
        /// <summary>
        /// Active topics keyed both ways. Every add and remove touches both maps together, and the
        /// reverse map is what DisconnectData looks ids up in.
        /// </summary>
        Dictionary<Topic, int> _topics = new Dictionary<Topic, int>();
        Dictionary<int, Topic> _topicsRev = new Dictionary<int, Topic>();

        /// <summary>
        /// Active topics not yet delivered by RefreshData. A non-empty list makes each tick notify
        /// Excel.
        /// </summary>
        List<Topic> _newTopics = new List<Topic>();
        /// <summary>
        /// Topics connected or parked while not ready. They are not registered with the cache until
        /// MovePendingToActive runs.
        /// </summary>
        List<Topic> _pendingTopics = new List<Topic>();
 

        /// <summary>
        /// While running, the state becomes Ok, and once the cache is up each tick promotes any
        /// pending topics, which is how topics parked during a stop return. While stopped, every
        /// active topic is parked again on each tick. Only a change of state sets _updateAll, for
        /// example Stopped to Ok on restart.
        /// </summary>
        private void UpdateStartState()
        {
            State newVal;
            if (RunState.IsStarted())
            {
                newVal = State.Ok;

                // after start, move from pending queue to new queue
                if (_cacheState == State.Ok && Cache.DataCache.Started)
                {
                    MovePendingToActive();
                }
            }
            else
            {
                newVal = State.Stopped;

                MoveActiveToPending();
            }

            if (newVal != _startedState)
            {
                _startedState = newVal;
                _updateAll = true;
            }
        }
        /// <summary>
        /// Checked on each tick until the state is Ok, so a later login is noticed.
        /// </summary>
        private void UpdateLoginState()
        {
            if (_startedState != State.Ok)
                return;

            // Error is not final: it is re-evaluated each tick, so a later login or permission
            // grant moves it to Ok. Both failed checks give Error, which GetVal shows as "np".
            if (_loginState == State.Ok)
                return;

            State oldLoginState = _loginState;

            if (!Perms.IsLoggedIn())
            {
                _loginState = State.Error;
            }
            else if (!Perms.IsPermedForExcel())
            {
                _loginState = State.Error;
            }
            else
            {
                _loginState = State.Ok;
            }
            // Staying in Error does not force a full refresh every tick, because only a change
            // sets _updateAll.
            if (_loginState == oldLoginState)
                return;
            _updateAll = true;
        }
        /// <summary>
        /// The cache is started at most once, since only the Init state gets past the guard. A
        /// failed start or an exception leaves Error for good, and either outcome sets _updateAll
        /// so cells show values or "np/2".
        /// </summary>
        private void UpdateCacheState()
        {
            if (_loginState != State.Ok || _startedState != State.Ok)
                return;

            if (_cacheState != State.Init)
                return;

            try
            {
                DataCache.Start();
                if (DataCache.Started)
                {
                    _cacheState = State.Ok;
                    MovePendingToActive();
                }
                else
                {
                    _cacheState = State.Error;
                }
            }
            catch (Exception)
            {
                _cacheState = State.Error;
            }
            _updateAll = true;
        }
        /// <summary>
        /// The order matters, since each step reads the state the one before it sets. From a cold
        /// start, all three states can become Ok within a single tick, and the notify decision then
        /// sees the fresh states.
        /// </summary>
        private void OnTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            lock (_lock)
            {
                UpdateStartState();
                UpdateLoginState();
                UpdateCacheState();

                MaybeFireUpdateEvent();
            }
        }
        /// <summary>
        /// Notifies when there are undelivered topics, when a full refresh is pending, or when the
        /// cache reports changes for active topics. While login is not Ok, every fourth tick (once
        /// a second) also forces a full refresh, but only for _n below 2000, which is about 500
        /// seconds of ticks.
        /// </summary>
        private void MaybeFireUpdateEvent()
        {
            _n++;

            bool shouldUpdate = false;

            if(_newTopics.Count > 0)
                shouldUpdate = true;

            if (_updateAll)
                shouldUpdate = true;

            if (_loginState == State.Ok && _startedState == State.Ok && _cacheState == State.Ok &&
                _topics.Count > 0 && DataCache.Started && DataCache.Instance.AnyTopicChange)
            {
                shouldUpdate = true;
            }

            if (_n % 4 == 0)
            {
                if (_loginState != State.Ok && _n < 2000)
                {
                    shouldUpdate = true;
                    _updateAll = true;
                }
            }

            // UpdateNotify only tells Excel that data is waiting, and the values themselves are
            // pulled later through RefreshData.
            if (_updateEvent != null & shouldUpdate)
            {
                try
                {
                    _updateEvent.UpdateNotify();
                }
                catch (COMException e)
                {
                    // When the call is skipped here, _newTopics and _updateAll are left untouched,
                    // so the next tick asks again. Any other COM error is rethrown out of the
                    // timer handler.
                    if (e.ErrorCode == -2147417846) // updateevent is busy
                        return;

                    throw;
                }
            }
        }
        /// <summary>
        /// Pending topics are also queued as new so the next RefreshData delivers them. Each one is
        /// then entered in both maps and registered with the cache, so DataCache.Instance must
        /// already be started. Clearing the list afterwards keeps repeated ticks from adding a
        /// topic twice.
        /// </summary>
        private void MovePendingToActive()
        {
            if (_pendingTopics.Count > 0)
            {
                _newTopics.AddRange(_pendingTopics); // must do new topics too, they might not have been fired
            }

            foreach (Topic k in _pendingTopics)
            {
                _topics[k] = k.Id;
                _topicsRev[k.Id] = k;
                DataCache.Instance.RegisterTopic(k);
            }
            _pendingTopics.Clear();
        }
        /// <summary>
        /// New and active topics are both parked, and both maps are emptied, while the cache
        /// registrations are not touched here. Once the collections are empty, repeated calls
        /// change nothing.
        /// </summary>
        private void MoveActiveToPending()
        {
            _pendingTopics.AddRange(_newTopics);
            _newTopics.Clear();

            _pendingTopics.AddRange(_topics.Keys);
            _topics.Clear();
            _topicsRev.Clear();
        }
        /// <summary>
        /// Joins its parts with colons, so Key("a", "b") gives "a:b".
        /// </summary>
        string Key(params string[] ar)
        {
            return string.Join(":", ar);
        }
        /// <summary>
        /// The value computed here is returned at once as the cell's first value, and a null value
        /// becomes an empty string. When everything is ready, the topic is registered and also
        /// queued as new, so it is sent again on the next refresh. Otherwise it waits as pending,
        /// and any exception, including one from building the Topic, returns "error" without
        /// tracking the topic.
        /// </summary>
        public object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues)
        {
            lock (_lock)
            {
                try
                {
                    // Makes sure ticks run whenever a topic is connected, so the states can
                    // advance.
                    if (!_timer.Enabled)
                    {
                        _timer.Start();
                    }

                    Topic topic = new Topic(Strings);
                    topic.Id = TopicID;
                    string v = string.Format("{0}", GetVal(topic)); //so null gets converted to blank
                   
                    if (_loginState == State.Ok && _startedState == State.Ok && _cacheState == State.Ok && DataCache.Started)
                    {
                        _topics[topic] = TopicID;
                        _topicsRev[TopicID] = topic;
                        DataCache.Instance.RegisterTopic(topic);
                        _newTopics.Add(topic);
                    }
                    else
                    {
                        _pendingTopics.Add(topic);
                    }

                    return v;
                }
                catch
                {
                    return "error";
                }
            }
        }
        /// <summary>
        /// Full mode returns pending, active and new topics and clears only _updateAll, so new
        /// topics are delivered again next time. Normal mode returns the cache's changed topics
        /// plus the new ones, and then empties the new list.
        /// </summary>
        public Array RefreshData(ref int TopicCount)
        {
            lock (_lock)
            {
                try
                {
                    List<Topic> topicsToUpdate = new List<Topic>();
                    if (_updateAll)
                    {
                        topicsToUpdate.AddRange(_pendingTopics);
                        topicsToUpdate.AddRange(_topics.Keys);
                        topicsToUpdate.AddRange(_newTopics);
                        _updateAll = false;
                    }
                    else
                    {
                        if (_cacheState == State.Ok && DataCache.Started)
                            DataCache.Instance.GetChangedTopics(topicsToUpdate);

                        if (_newTopics.Count > 0)
                        {
                            topicsToUpdate.AddRange(_newTopics);
                            _newTopics.Clear();
                        }

                    }
                    // The shape Excel expects: row 0 holds topic ids and row 1 holds values, one
                    // column per topic. For example, ids 7 and 9 give {{7, 9}, {v7, v9}}.
                    object[,] ms2 = new object[2, topicsToUpdate.Count];
                    int n = 0;
                    foreach (Topic topic in topicsToUpdate)
                    {
                        int id = topic.Id;
                        ms2[0, n] = id;
                        // A failure while reading one topic's value marks only that cell "error"
                        // and the rest of the batch is still returned.
                        try
                        {
                            ms2[1, n] = GetVal(topic);
                        }
                        catch
                        {
                            ms2[1, n] = "error";
                        }
                        n++;
                    }
                    TopicCount = topicsToUpdate.Count;
                    return ms2;
                }
                catch
                {
                    // Any other failure returns an empty batch with a zero count.
                    TopicCount = 0;
                    return new object[2, 0];
                }
            }
        }
        /// <summary>
        /// Checks run in order and the first match wins. An unknown type comes before any state
        /// check. A topic seen before the first tick gets the start message, and "login" means the
        /// run state is Ok but the login check has not run yet. After that, each topic type looks
        /// up its book, giving "account unknown" for a missing position book, "na" for a keyed
        /// lookup that misses and "" for an index with no item, and an unmatched type gives "bad
        /// topic".
        /// </summary>
        private object GetVal(Topic t)
        {
            if (t.TopicType == Topic.TTopicType.Unknown)
            {
                return "unknown topic";
            }
            if (_startedState == State.Init)
            {
                return _startMessage;
            }
            if (_loginState == State.Init)
            {
                if (_startedState == State.Stopped)
                    return _startMessage;

                return "login";
            }
            else if (_loginState == State.Error)
            {
                return "np";
            }

            if (_startedState == State.Error)
            {
                return "np/1";
            }
           
            if (_cacheState == State.Error || !DataCache.Started)
            {
                return "np/2";
            }
            if (t.TopicType == Topic.TTopicType.Pos)
            {
                CacheBook<Position> book = DataCache.Instance.GetPositionBook(t.Account, false);
                if (book == null)
                    return "account unknown";

                string key = book.GetKeyBySymbol(t.Symbol);
                Position o = null;
                if (key != null)
                    o = book.GetByKey(key);

                if (o == null)
                    return "na";

                return GetVal(t, o);
            }
            else if (t.TopicType == Topic.TTopicType.PosHist)
            {
                CacheBook<Position> book = DataCache.Instance.GetPositionBook(t.Account, false);
                if (book == null)
                    return "account unknown";

                Position p = book.GetByOrderItemAdded(t.Index);
                if (p == null)
                    return "";

                return GetVal(t, p);
            }

            else if (t.TopicType == Topic.TTopicType.PosSorted)
            {
                CacheBook<Position> book = DataCache.Instance.GetPositionBook(t.Account, false);
                if (book == null)
                    return "account unknown";

                Position p = book.GetByOrderKeySorted(t.Index);
                if (p == null)
                    return "";

                return GetVal(t, p);
            }
            else if (t.TopicType == Topic.TTopicType.PosAddOrder)
            {
                CacheBook<Position> book = DataCache.Instance.GetPositionBook(t.Account, false);
                if (book == null)
                    return "account unknown";

                Position p = book.GetByOrderKeyAdded(t.Index);
                if (p == null)
                    return "";

                return GetVal(t, p);
            }
            else if (t.TopicType == Topic.TTopicType.Ord)
            {              
                // A side starting with B or S, in any case, searches only that side. Any other
                // side, including null, tries B first and then S. For example, "sell" searches S
                // only, and "x" searches B and then S.
                string s = t.BuyOrSell == null? null: t.BuyOrSell.ToUpper();
                Order o = null;
                if(s != null && (s.StartsWith("B") || s.StartsWith("S")))
                {
                    string key = DataCache.Instance.OrderBook.GetKeyBySymbolSide(Order.ToBookKey(t.Symbol, t.BuyOrSell));
                    if (key != null)
                        o = DataCache.Instance.OrderBook.GetByKey(key);
                }
                else
                {
                    string key = DataCache.Instance.OrderBook.GetKeyBySymbolSide(Order.ToBookKey(t.Symbol, "B"));
                    if (key != null)
                        o = DataCache.Instance.OrderBook.GetByKey(key);
                    
                    if (o == null)
                    {
                        key = DataCache.Instance.OrderBook.GetKeyBySymbolSide(Order.ToBookKey(t.Symbol, "S"));
                        if (key != null)
                            o = DataCache.Instance.OrderBook.GetByKey(key);
                    }
                }

                if (o == null)
                    return "na";

                return GetVal(t, o);
            }
            else if (t.TopicType == Topic.TTopicType.OrdByTag)
            {
                Order o = null;
                string key = DataCache.Instance.OrderBook.GetKeyByTag(t.Tag);
                if (key != null)
                    o = DataCache.Instance.OrderBook.GetByKey(key);
                if (o == null)
                    return "na";

                return GetVal(t, o);
            }

            else if (t.TopicType == Topic.TTopicType.OrdHist)
            {
                Order o = null;
                // An empty account uses the shared order book, and a named account uses that
                // account's book.
                if (string.IsNullOrEmpty(t.Account))
                {
                    o = DataCache.Instance.OrderBook.GetByOrderItemAdded(t.Index);
                }
                else
                {
                    // The per-account book result is used without a null check. If it throws,
                    // ConnectData and RefreshData show "error" for that topic.
                    o = DataCache.Instance.GetOrderBook(t.Account).GetByOrderItemAdded(t.Index);
                }
                if (o == null)
                    return "";

                return GetVal(t, o);
            }

            else if (t.TopicType == Topic.TTopicType.OrdById)
            {
                // Looks the order up by index among user-submitted orders, and a miss gives an
                // empty string.
                Order o = DataCache.Instance.OrderBook.GetUserSubmittedOrders(t.Index);
                if (o == null)
                    return "";

                return GetVal(t, o);
            }
            else if(t.TopicType == Topic.TTopicType.OrdByUniqueId)
            {
                // The topic's OrderId is used directly as the book key, with no side or tag
                // lookup.
                Order o = DataCache.Instance.OrderBook.GetByKey(t.OrderId);
                if(o== null)
                    return "";

                return GetVal(t, o);
            }

            else if (t.TopicType == Topic.TTopicType.OrdByTagSymbol)
            {
                Order o = null;
                string key = DataCache.Instance.OrderBook.GetKeyByTagSymbol(t.Tag);
                if (key != null)
                    o = DataCache.Instance.OrderBook.GetByKey(key);
                if (o == null)
                    return "na";

                return GetVal(t, o);
            }

            else if (t.TopicType == Topic.TTopicType.Trade)
            {
                // Trades are looked up by the index they were added at, and a miss gives an empty
                // string.
                Order o = DataCache.Instance.OrderBook.GetTradesByOrderItemAdded(t.Index);
                if (o == null)
                    return "";

                return GetVal(t, o);
            }

            else if (t.TopicType == Topic.TTopicType.Balance)
            {
                Balance b = DataCache.Instance.BalanceBook.GetByKey(t.Account);
                if (b == null)
                    return "na";

                return GetVal(t, b);
            }

            return "bad topic";
        }
        /// <summary>
        /// Four field numbers map straight to properties, with the time formatted as a short time
        /// string. Any other number is passed on to the position's GetValue.
        /// </summary>
        private object GetVal(Topic t, Position pos)
        {
            int field = t.Field;
            if (field == 1003)
                return pos.Symbol;
            else if (field == 20797)
                return pos.Pos;
            else if (field == 8107)
                return pos.Price;
            else if (field == 5)
                return pos.UpdateTime.ToShortTimeString();
            else
                return pos.GetValue(field);
        }
        /// <summary>
        /// Only two field numbers are mapped, and any other field shows the text "unknown field"
        /// instead of failing.
        /// </summary>
        private object GetVal(Topic t, Balance bal)
        {
            int field = t.Field;
            if (field == 7)
                return bal.Account;
            else if (field == 23066)
                return bal.ExcessEquity;
            else
                return "unknown field";
        }
        /// <summary>
        /// Listed field numbers map to order properties, and times are shown as short time strings.
        /// Every unlisted field is first passed to FieldValues.FieldWanted and then read through
        /// Extra.
        /// </summary>
        private object GetVal(Topic t, Order ord)
        {
            int field = t.Field;
            if (field == 20404)
                return ord.OrderId;
            else if (field == 1003)
                return ord.Symbol;
            else if (field == 20692)
                return ord.Tag;
            else if (field == 20683)
                return ord.Status;
            else if (field == 20682)
                return ord.VolumeTraded;
            else if (field == 8107)
                return ord.AvgPrice;
            else if (field == 4)
                return ord.UpdateTime.ToShortTimeString();
            else if (field == 20401)
                return ord.Volume;
            else if (field == 20403)
                return ord.Price;
            else if (field == 20677)
                return ord.BuyOrSell;
            else if (field == 20200)
                return ord.Type;
            else if (field == 8)
                return ord.Account;
            else
            {
                FieldValues.FieldWanted(t.Field);
                return ord.Extra(t.Field);

            }
        }

        /// <summary>
        /// Only ids found in the active reverse map are unregistered from the cache and removed
        /// from both maps. Other ids are ignored.
        /// </summary>
        public void DisconnectData(int TopicID)
        {
            lock (_lock)
            {
                if (_topicsRev.TryGetValue(TopicID, out Topic top))
                {
                    DataCache.Instance.UnregisterTopic(top);
                    _topicsRev.Remove(TopicID);
                    _topics.Remove(top);
                }
            }
        }
        public int Heartbeat()
        {
            return 1; // we are still alive
        }
        /// <summary>
        /// With the callback cleared, a tick that is still running skips UpdateNotify. The timer is
        /// disposed and set to null.
        /// </summary>
        public void ServerTerminate()
        {
            _updateEvent = null;
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}

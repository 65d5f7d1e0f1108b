/*
 * Excel RTD server that serves order, position and balance data from the shared Rtd.DataCache, and
 * also offers entry-server style queries and callback hooks over the same cache. A timer, made by
 * ServerStart, ticks through three state fields: run state, login and cache. Each tick moves
 * topics between the pending list and the active maps as those states allow, and calls Excel's
 * UpdateNotify when something changed. Excel then calls RefreshData, which returns either every
 * topic, after a state change, or only changed, status and newly connected ones. ConnectData,
 * DisconnectData, RefreshData and the tick all take _lock, so the topic collections are changed by
 * one thread at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;

using Microsoft.Office.Interop.Excel;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace ApiProxy {
  [Guid("84D624A1-1836-4002-B8CF-F8A018D46879")]
  [ProgId("ApiProxy.OrderRtd")]
  [ComVisible(true)]
  public class OrderRtd: IRtdServer {
    /// <summary>
    /// Excel's callback, set by ServerStart and cleared by ServerTerminate; UpdateNotify on it asks
    /// Excel to call RefreshData.
    /// </summary>
    IRTDUpdateEvent _updateEvent;
    int _timerDelay = 250;
    object _lock = new object();
    /// <summary>
    /// Init means not yet checked, Ok and Error are results, and Stopped is what _startedState
    /// holds while the shared run state is off.
    /// </summary>
    enum State { Init, Ok, Stopped, Error }
    /// <summary>
    /// Active topics are kept in both directions: topic to Excel's id here, and id back to topic
    /// for DisconnectData below.
    /// </summary>
    private Dictionary<Rtd.Topic, int> _topics = new Dictionary<Rtd.Topic, int>();
    private Dictionary<int, Rtd.Topic> _topicsRev = new Dictionary<int, Rtd.Topic>();
    /// <summary>
    /// Tick counter; MaybeFireUpdateEvent uses it to retry the login refresh on every fourth tick.
    /// </summary>
    int _n;
    /// <summary>
    /// _newTopics are active topics whose first real value Excel has not been sent yet;
    /// _pendingTopics wait until run state, login and cache are all Ok.
    /// </summary>
    List<Rtd.Topic> _newTopics = new List<Rtd.Topic>();
    List<Rtd.Topic> _pendingTopics = new List<Rtd.Topic>();

    State _loginState;
    State _startedState;
    State _cacheState;
    /// <summary>
    /// Shared by every instance; RtdControl.SetUpdateInterval writes it, and the next tick rebuilds
    /// the timer when it differs from _timerDelay.
    /// </summary>
    internal static int UpdateInterval = 250;

    System.Timers.Timer _timer;

    const string _startMessage = "start data...";

    /// <summary>
    /// Callbacks for entry-server events, each called only when its matching *Update field is 1;
    /// positions also need SetUseExtendedPositionEvent(1).
    /// </summary>
    public Action<string, double, double, string> OnNewPositionEx;
    public Action<string, string, string, int, double, string> OnNewTradeEx;
    public Action<string, string, string, int> OnNewTradeError;
    public Action<string, double> OnNewBalance;
    public int PositionUpdate;
    public int TradeUpdate;
    public int BalanceUpdate;

    public OrderRtd() {
      InitState();
    }

    /// <summary>
    /// Turns the shared run state on only if it is off, setting both request flags first; if
    /// RtdControl.Start already ran, its flags are kept.
    /// </summary>
    void InitState() {
      if (!Rtd.RunState.IsStarted()) {
        Log.Trace("Rtd: Start");
        Rtd.MyApi.OnlyRequestSubmits = true;
        Rtd.MyApi.OnlyRequestLiveOrPending = true;
        Rtd.RunState.SetState(true);
      }
    }

    #region Entry Server members

    public bool DoShutDown(int b) {
      return true;
    }

    public bool StartRealtimeData(int b) {
      return false;
    }

    public bool UserCanTrade(string s = "") {
      return true;
    }

    public int GetPermState() {
      return 1;
    }

    /// <summary>
    /// Starts the feed whose order and trade events OnNewTradeEx reports once TradeUpdate is 1;
    /// the type numbers are not told apart, every event is reported.
    /// </summary>
    public void SetTradeEventTypes(int eType) {
      EntryCache();
    }

    /// <summary>
    /// The accounts that have a balance, one a line.
    /// </summary>
    public string GetAccounts() {
      // Balance records are keyed by account, as the lookup in GetBalance also relies on.
      return string.Join("\n", EntryCache().NewBalanceBook.GetRecords().Keys);
    }

    /// <summary>
    /// One line "symbol,long,short" for each position of the account (of every symbol when sym
    /// is empty).
    /// </summary>
    public string GetPositions(string acct, string sym) {
      return string.Join("\n", Records(EntryCache().NewPositionBook, acct, sym)
        .Select(r => string.Join(",", r.FieldData(1003), r.FieldData(23140), r.FieldData(23141))));
    }

    /// <summary>
    /// One line "order id,symbol" for each order and trade; the type numbers are not told apart.
    /// </summary>
    public string GetOrders(string acct, string sym, int tradeEventType, int statusType) {
      return string.Join("\n", Records(EntryCache().NewOrderBook, acct, sym).Select(r => r.Key + "," + r.FieldData(1003)));
    }

    public void SetUseExtendedPositionEvent(int flag) {
      _extendedPositionEvent = flag;
    }

    public string GetSplashUrl() {
      return "http://www.mitatia.com/prod/splash.asp?vers=0_0";
    }

    /// <summary>
    /// With fid -1 every field of the order as "fid=value|fid=value", else that field's value.
    /// The id "" names the last order that was rejected (deleted with a REASON).
    /// </summary>
    public string GetOrderFieldData(string id, int fid, int option) {
      Rtd.DataCacheRecord rec;
      // _lastError is set only by OnOrderRecord, so the empty id finds something only after a
      // rejected order has reached the hooked order book.
      if (id == "")
        rec = _lastError;
      else
        EntryCache().NewOrderBook.GetRecords().TryGetValue(id, out rec);
      // An unknown id, or no rejection yet, gives an empty string.
      return rec == null ? "" : rec.FieldData(fid);
    }

    public string GetPositionFieldData(string acct, string sym, int fid, int option) {
      Rtd.DataCacheRecord rec;
      // Position records are keyed as account-symbol, so acct "A1" with sym "ES" looks up "A1-ES";
      // no match gives an empty string.
      return EntryCache().NewPositionBook.GetRecords().TryGetValue(acct + "-" + sym, out rec) ? rec.FieldData(fid) : "";
    }

    /// <summary>
    /// The account's excess equity; 0 for an account without a balance.
    /// </summary>
    public double GetBalance(string acct) {
      Rtd.DataCacheRecord rec;
      return EntryCache().NewBalanceBook.GetRecords().TryGetValue(acct, out rec) ? Num(rec, _fidExcessEquity) : 0;
    }

    static readonly int _fidExcessEquity = FieldInformation.GetFieldInformation("EXCESS_EQ", true).ID;
    /// <summary>
    /// Set after the first EntryCache call has hooked the three book events, so each handler is
    /// attached once per instance.
    /// </summary>
    bool _entryStarted;
    int _extendedPositionEvent;
    Rtd.DataCacheRecord _lastError;

    /// <summary>
    /// The entry-server members answer from the RTD data cache. The first call starts it as the
    /// timer does, behind the same permission checks, hooks the update events and waits up to
    /// 10 s for the first balances, positions and orders.
    /// </summary>
    Rtd.DataCache EntryCache() {
      lock (_lock) {
        if (!_entryStarted) {
          // Starts the cache only if no one has yet, for example the timer's UpdateCacheState.
          if (!Rtd.DataCache.Started)
            Rtd.DataCache.Start();
          Rtd.DataCache cache = Rtd.DataCache.Instance;
          cache.NewOrderBook.OnItemAdded += OnOrderRecord;
          cache.NewPositionBook.OnItemAdded += OnPositionRecord;
          cache.NewBalanceBook.OnItemAdded += OnBalanceRecord;
          // 100 waits of 100 ms make the 10 s limit; on timeout the cache is returned anyway,
          // possibly not yet loaded.
          for (int i = 0; i < 100 && !cache.Loaded; i++)
            System.Threading.Thread.Sleep(100);
          _entryStarted = true;
        }
        return Rtd.DataCache.Instance;
      }
    }

    /// <summary>
    /// The book's records of the account (field 10) and symbol; an empty one matches all.
    /// </summary>
    static IEnumerable<Rtd.DataCacheRecord> Records(Rtd.DataCacheRecordBook book, string acct, string sym) {
      return book.GetRecords().Values.Where(r => (acct == "" || r.FieldData(10) == acct) && (sym == "" || r.FieldData(1003) == sym));
    }

    static double Num(Rtd.DataCacheRecord rec, int fid) {
      double d;
      // A failed parse leaves d at 0, so missing or non-numeric fields read as 0.
      double.TryParse(rec.FieldData(fid), out d);
      return d;
    }

    void OnOrderRecord(Rtd.DataCacheRecord rec) {
      // A rejection is an order whose field 20683 is DELETED and whose field 20684 is not empty;
      // it is remembered even while TradeUpdate is off.
      bool rejected = rec.FieldData(20683) == "DELETED" && rec.FieldData(20684) != "";
      if (rejected)
        _lastError = rec;
      // Order events go out only while TradeUpdate is 1; a rejected order then raises both
      // OnNewTradeEx and OnNewTradeError.
      if (TradeUpdate != 1)
        return;
      OnNewTradeEx?.Invoke(rec.Key, rec.FieldData(20677), rec.FieldData(1003), (int)Num(rec, 20682), Num(rec, 8107), rec.FieldData(20683));
      if (rejected)
        OnNewTradeError?.Invoke(rec.FieldData(20692), rec.FieldData(20677), rec.FieldData(1003), (int)Num(rec, 20682));
    }

    void OnPositionRecord(Rtd.DataCacheRecord rec) {
      if (PositionUpdate == 1 && _extendedPositionEvent == 1)
        OnNewPositionEx?.Invoke(rec.FieldData(1003), Num(rec, 20797), Num(rec, 8107), rec.FieldData(10));
    }

    void OnBalanceRecord(Rtd.DataCacheRecord rec) {
      if (BalanceUpdate == 1)
        OnNewBalance?.Invoke(rec.Key, Num(rec, _fidExcessEquity));
    }

    #endregion

    /// <summary>
    /// Returning 1 reports a successful start to Excel.
    /// </summary>
    public int ServerStart(IRTDUpdateEvent CallbackObject) {
      _timerDelay = UpdateInterval;
      _updateEvent = CallbackObject;
      SetupTimer();
      return 1;
    }

    void SetupTimer() {
      lock (_lock) {
        // Disposing the old timer first leaves only one timer ticking after an interval change.
        if (_timer != null)
          _timer.Dispose();

        _timerDelay = UpdateInterval;
        _timer = new System.Timers.Timer(_timerDelay) {
          AutoReset = true
        };
        _timer.Elapsed += OnTimerElapsed;
        _timer.Start();
        Log.Trace("OrderRtd: Timer interval is now {0}", _timerDelay);
      }
    }

    /// <summary>
    /// Static, so RtdControl.ForceUpdate reaches every instance; the first tick of any instance
    /// that sees it clears it and requests a full refresh.
    /// </summary>
    public static bool ForceUpdate { get; set; }

    /// <summary>
    /// When the run state is on, pending topics become active once the cache is Ok. When it is off,
    /// all active and new topics go back to pending. Any change of _startedState forces a full
    /// refresh.
    /// </summary>
    void UpdateStartState() {
      State newState;
      if (Rtd.RunState.IsStarted()) {
        newState = State.Ok;
        if (_cacheState == State.Ok && Rtd.DataCache.Started) {
          MovePendingToActive();
        }
      }
      else {
        newState = State.Stopped;
        MoveActiveToPending();
      }

      if (newState != _startedState) {
        _startedState = newState;
        _updateAll = true;
        Log.Trace("Update all topics flag set.");
      }
    }

    /// <summary>
    /// Login and permissions are checked on each tick until the state is Ok; Error is retried
    /// here.
    /// </summary>
    void UpdateLoginState() {
      // Login is checked only while running, and only until it succeeds; once Ok it is not checked
      // again.
      if (_startedState != State.Ok)
        return;

      if (_loginState == State.Ok)
        return;

      State oldLoginState = _loginState;

      if (!Rtd.Perms.IsLoggedIn()) {
        _loginState = State.Error;
      }
      else if (!Rtd.Perms.IsPermedForExcel()) {
        _loginState = State.Error;
      }
      else {
        _loginState = State.Ok;
      }

      // Only a change of login state forces a full refresh, so repeated Error results add no work.
      if (_loginState == oldLoginState)
        return;

      _updateAll = true;
      Log.Trace("Update all topics flag set.");
    }

    void UpdateCacheState() {
      if (_loginState != State.Ok || _startedState != State.Ok)
        return;

      // The cache start is tried once; after Ok or Error this step does nothing more.
      if (_cacheState != State.Init)
        return;

      try {
        Rtd.DataCache.Start();
        if (Rtd.DataCache.Started) {
          _cacheState = State.Ok;
          MovePendingToActive();
        }
        else {
          _cacheState = State.Error;
        }
      }
      catch (Exception) {
        _cacheState = State.Error;
      }
      // Reached after every try, so Excel re-reads all cells and a failed start shows "np/2".
      _updateAll = true;
      Log.Trace("Update all topics flag set.");
    }

    /// <summary>
    /// The steps run in order start, login, cache, because each later step needs the earlier ones
    /// Ok; all of them run under _lock.
    /// </summary>
    void OnTimerElapsed(object sender, ElapsedEventArgs e) {
      lock (_lock) {
        UpdateStartState();
        UpdateLoginState();
        UpdateCacheState();

        MaybeFireUpdateEvent();
      }

      // A new interval from SetUpdateInterval takes effect here, one tick after it was set.
      if (UpdateInterval != _timerDelay)
        SetupTimer();
    }

    void MaybeFireUpdateEvent() {
      _n++;

      bool update = false;

      if (_newTopics.Count > 0) {
        update = true; // asynchronously inform Excel of a new topic
      }

      if (_updateAll) {
        update = true; // found a state transition, update all topics until done
      }

      // Changed data counts only when all three states are Ok and at least one topic is active.
      if (_loginState == State.Ok && _startedState == State.Ok && _cacheState == State.Ok && _topics.Count > 0
      && Rtd.DataCache.Started && Rtd.DataCache.Instance.AnyTopicChange) {
        update = true; // found a change, update changed topics ...
      }

      if (_loginState == State.Ok) {
        if (_startedState == State.Ok || _startedState == State.Stopped) {
          if (Rtd.DataCache.Started && Rtd.DataCache.Instance.AnyStatusTopics) {
            update = true; // found a status change, update changed status topics ...
          }
        }
      }

      // At the default 250 ms, every fourth tick is about once a second; after 2000 ticks, about
      // 500 s at that rate, these retries stop.
      if (_n % 4 == 0 && _loginState != State.Ok && _n < 2000) {
        update = true; // try once per second to refresh the login state ...
        _updateAll = true;
        Log.Trace("Update all topics flag set.");
      }

      // This sets only _updateAll, so Excel is notified on the next tick, which sees the flag.
      if (ForceUpdate) {
        ForceUpdate = false;
        _updateAll = true;
        Log.Trace("Update all topics flag set.");

        Log.Info("OrderRtd: ForceUpdate detected");
      }

      if (_updateEvent != null && update) {
        try {
          _updateEvent.UpdateNotify();
        }
        catch (System.Runtime.InteropServices.COMException c) {
          if (c.ErrorCode == -2147417846)
            return; // ok, thats the code when the spreadsheet vanished; perhaps she called ServerTerminate but let's not assume
          throw;
        }
      }
    }

    /// <summary>
    /// Each pending topic is registered with the cache and queued in _newTopics, so Excel is sent
    /// its first real value on the next notify.
    /// </summary>
    void MovePendingToActive() {
      if (_pendingTopics.Count > 0) {
        _newTopics.AddRange(_pendingTopics);
      }
      foreach (var t in _pendingTopics) {
        _topics[t] = t.Id;
        _topicsRev[t.Id] = t;
        Rtd.DataCache.Instance.RegisterTopic(t);
      }
      _pendingTopics.Clear();
    }

    /// <summary>
    /// Used when the run state goes off: new and active topics are parked without unregistering
    /// them from the cache, ready to be registered again later.
    /// </summary>
    void MoveActiveToPending() {
      _pendingTopics.AddRange(_newTopics);
      _newTopics.Clear();

      _pendingTopics.AddRange(_topics.Keys);
      _topics.Clear();
      _topicsRev.Clear();
    }

    string Key(params string[] ar)
    { return string.Join(":", ar); }

    #region IRtdServer implementation

    public object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues) {
      lock (_lock) {
        try {
          // ServerStart must have run first, since _timer is used here; any exception in this
          // block is returned to Excel as "error".
          if (!_timer.Enabled) {
            _timer.Start();
          }

          Rtd.Topic t = new Rtd.Topic(Strings);
          Log.Info("ConnectData: {0}", t);
          t.Id = TopicID;
          // The value is computed before the topic is stored, so a cell shows a status text such
          // as "login" until the states allow data.
          string val = string.Format("{0}", GetVal(t));

          // Topics that arrive before all states are Ok wait in _pendingTopics until
          // MovePendingToActive registers them.
          if (_loginState == State.Ok
          && _startedState == State.Ok
          && _cacheState == State.Ok && Rtd.DataCache.Started) {
            _topics[t] = TopicID;
            _topicsRev[TopicID] = t;
            Rtd.DataCache.Instance.RegisterTopic(t);
            _newTopics.Add(t);
          }
          else {
            _pendingTopics.Add(t);
          }
          return val;
        }
        catch {
          return "error";
        }
      }
    }

    bool _updateAll;
    public System.Array RefreshData(ref int TopicCount) {
      Log.Trace("Client RefreshData: Request");

      lock (_lock) {
        try {
          Log.Trace("RTD Server RefreshData: Start");

          List<Rtd.Topic> todo = new List<Rtd.Topic>();

          // A full refresh sends pending, active and new topics together; _newTopics is left as is
          // on this path, so those topics go out again on the next partial refresh.
          if (_updateAll) {
            todo.AddRange(_pendingTopics);
            todo.AddRange(_topics.Keys);
            todo.AddRange(_newTopics);
            _updateAll = false;
            Log.Trace("Update all topics flag RESET.");

            if (_cacheState != State.Init && _cacheState != State.Stopped) {
              Log.Info("OrderRtd: RefreshData updating *all* ({0}) topics ({1})",
                        todo.Count,
                        Rtd.DataCache.Instance == null ? "no cache" : Rtd.DataCache.Instance.TopicSummary
                       );
            }
          }
          else {
            // Otherwise only changed data topics, status topics and newly connected topics are
            // sent, and the list of new topics is emptied.
            if (_cacheState == State.Ok && Rtd.DataCache.Started) {
                  Rtd.DataCache.Instance.GetChangedTopics(todo);
            }

            if (Rtd.DataCache.Started) {
              Rtd.DataCache.Instance.GetStatusTopics(todo);
            }

            if (_newTopics.Count > 0) {
              todo.AddRange(_newTopics);
              _newTopics.Clear();
            }
          }

          // Build the result array
          // dim 1 = topicId
          // dim 2 = value
          object[,] result = new object[2, todo.Count];
          int j = 0;
          foreach (Rtd.Topic tt in todo) {
            int topicId = tt.Id;
            result[0, j] = topicId;
            try {
              // A failing topic shows "error" without stopping the rest of the array.
              result[1, j] = GetVal(tt);
            }
            catch {
              result[1, j] = "error";
            }
            Log.Trace("Build topic refresh array[" + result[0, j] + "," + result[1, j] + "]...");
            j++;
          }
          TopicCount = todo.Count;


          Log.Trace("RTD Server RefreshData: Finished (" + TopicCount + ") topics updated");

          return result;
        }
        catch (Exception ex) {
          // On any other failure Excel gets an empty 2×0 array and a count of 0.
          MessageAppEx.LogException(ex);
          TopicCount = 0;
          return new object[2, 0];
        }
      }
    }

    /// <summary>
    /// The states are checked in a fixed order, so the first unmet one decides the text. For
    /// example, with started Ok and login Init the cell shows "login", login Error gives "np", and
    /// cache Error gives "np/2". Only Ord2, Pos2 and Dep2 topics read data.
    /// </summary>
    object GetVal(Rtd.Topic t) {
      if (t.TopicType == Rtd.Topic.TopicTypeT.Unknown) {
        return "unknown topic";
      }

      if (_startedState == State.Init) {
        return _startMessage;
      }
      if (_loginState == State.Init) {
        if (_startedState == State.Stopped) {
          return _startMessage;
        }
        return "login";
      }
      if (_loginState == State.Error) {
        return "np"; // 'not permitted'
      }
      if (_startedState == State.Error) {
        return "np/1";
      }
      if (_cacheState == State.Error || !Rtd.DataCache.Started) {
        return "np/2"; // 'not permitted'
      }

      switch (t.TopicType) {
        case Rtd.Topic.TopicTypeT.Ord2:
        case Rtd.Topic.TopicTypeT.Pos2:
        case Rtd.Topic.TopicTypeT.Dep2:
          return GetNewVal(t);
        default:
          return "bad topic";
      }
    }

    /// <summary>
    /// A topic covers records Index to IndexTo. Each record gives one tab-joined row of its fields,
    /// and the rows are joined by tabs too, so Index 0 to IndexTo 1 with two fields gives four
    /// tab-separated values.
    /// </summary>
    private string GetNewVal(Rtd.Topic t) {
      Rtd.DataCacheRecordBook book = Rtd.DataCache.Instance.GetNewBook(t);
      if (book == null)
        return "err";

      List<string> ret = new List<string>();
      for (int i = t.Index; i <= t.IndexTo; i++) {

        Rtd.DataCacheRecord rec = book.GetRecord(t, i);

        // A missing record still fills its place with one default value per field, keeping the
        // column count fixed.
        ret.Add(rec == null ? EmptyVal(t).ToString() : GetVal(t, rec).ToString());
      }

      return string.Join("\t", ret);
    }

    /// <summary>
    /// One default value per field of the topic, or val for every field when val is given.
    /// </summary>
    object EmptyVal(Rtd.Topic t, string val = null)
    { return string.Join("\t", t.FieldInfo.Select(x => val ??  Rtd.DataCache.GetDefaultValue(x.ID))); }

    object GetVal(Rtd.Topic t, Rtd.DataCacheRecord rec) {
      List<String> ret = new List<String>();
      foreach (var info in t.FieldInfo) {
        // A field 20680 value of AsEntered, in any letter case, is shown as Limit.
        if (info.ID == 20680 && rec.GetVal(info).ToLower() == "AsEntered".ToLower()) {
          ret.Add("Limit");
        }
        else {
          ret.Add(rec.GetVal(info));
        }
      }
      return string.Join("\t", ret);
    }

    public void DisconnectData(int TopicID) {
      lock (_lock) {
        Rtd.Topic t;
        // Only active topics are found here; unknown ids are ignored, and a topic still pending
        // stays in _pendingTopics.
        if (_topicsRev.TryGetValue(TopicID, out t)) {
          Log.Info("DisconnectData: {0}", t);
          Rtd.DataCache.Instance.UnregisterTopic(t);
          _topicsRev.Remove(TopicID);
          _topics.Remove(t);
        }
      }
    }


    public int Heartbeat() {
      return 1;
    }

    /// <summary>
    /// Stops the notifications only; the topic collections and the cache are left as they are.
    /// </summary>
    public void ServerTerminate() {
      _updateEvent = null;
      if (_timer != null) {
        _timer.Dispose();
        _timer = null;
      }
    }

    #endregion
  }
}

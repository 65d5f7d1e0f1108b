/*
 * Runs one subscription session to a service and topic through an AsyncQuery. Start connects, then
 * advises and requests every remembered DataItem, and stays Connecting until each pending request
 * reply and advise acknowledgment arrives, then goes Live. Data arriving while Connecting is
 * queued and replayed between OnLive and OnLive2; data arriving while Live goes to OnRawData and
 * then to the subclass's RaiseOnData. A connect failure, termination, startup timeout or NACK with
 * DieOnNack goes through Stop2, which disposes the query, moves to Dead and arms a timer that
 * calls Start again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

using MitaTia.Api.Application;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;

using Timer = System.Timers.Timer;

namespace MitaTia.Api.Domain
{
    /// <summary>
    /// MimedorTable is the base class for the whole Domain DLL.
    /// This is the low-level functionality that everything else in the Domain DLL should be built
    /// upon.
    /// 
    /// </summary>
    public abstract class MimedorTable : IDisposable
    {
        /// <summary>
        /// Moves Initial to Connecting to Live, and to Dead after Stop2; Start rejects Connecting
        /// and Live.
        /// </summary>
        protected internal MimedorTable.State _state;

        private delegate void OnLiveHandler(object sender, EventArgs args);

        /// <summary>
        /// OnLive fires before the queued startup data is replayed and OnLive2 after it; OnDead
        /// fires on entering Dead.
        /// </summary>
        public event EventHandler<EventArgs> OnLive, OnLive2, OnDead;

        //Handle response timeout and connection failure
        private Timer _checkResponseTimer, _reconnectTimer;
        /// <summary>
        /// Set under _lock; once true, Stop2 no longer arms a reconnect timer.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// When set, SetState runs on this form's thread through Invoke.
        /// </summary>
        private Form _form;
        private Tracker _tracker;
        private ToolkitApp _app;
        /// <summary>
        /// When _glx2Token is set, Connect receives it and the reconnect timer does not restart the
        /// session.
        /// </summary>
        private string _machine, _service, _topic, _glx2Token;
        protected internal AsyncQuery _query;
        /// <summary>
        /// Created on the first Start and reused by later ones, including reconnects, so its kind
        /// depends on the form and UseQueuedAsyncThreading at that first Start.
        /// </summary>
        private IAsyncThreading _threadModel;

        private bool _checkForSymbolErrors = false;
        public bool CheckForSymbolErrors { get { return _checkForSymbolErrors; } set { _checkForSymbolErrors = value; } }

        /// <summary>
        /// Whether or not to use queued threading.
        /// This function is for internal use.
        /// </summary>
        public bool UseQueuedAsyncThreading { get; set; }

        /// <summary>
        /// The number of packets currently queued for how to be processed.
        /// </summary>
        public int QueueSize
        {
            get
            {
                // Reports zero for the other threading models and before the first Start.
                if (_threadModel is QueuedAsyncThreading)
                    return ((QueuedAsyncThreading)_threadModel).QueueSize;
                else
                    return 0;
            }
        }

        private object _lock = new object();
        /// <summary>
        /// Both hold items still awaiting their initial reply or acknowledgment; each must be empty
        /// before the table goes Live.
        /// </summary>
        protected internal Dictionary<string, bool> _reqPending = new Dictionary<string, bool>();
        protected internal Dictionary<string, bool> _advPending = new Dictionary<string, bool>();
        /// <summary>
        /// Holds startup data paired with whether it was request data; it is replayed in arrival
        /// order on going Live and discarded by Stop2.
        /// </summary>
        private readonly ConcurrentQueue<KeyValuePair<DataEventArgs, bool>> _queuedDataQueue = new ConcurrentQueue<KeyValuePair<DataEventArgs, bool>>();
        /// <summary>
        /// Re-advised and re-requested on every Start, so reconnects restore these subscriptions.
        /// </summary>
        protected internal List<DataItem> _items = new List<DataItem>();
        /// <summary>
        /// Works as a set of field IDs, so repeated IDs collapse.
        /// </summary>
        private Dictionary<int, bool> _what = new Dictionary<int, bool>();

        internal AsyncQuery Query { get { return _query; } }

        public double TimeoutInterval { get; set; }

        public double ReconnectInterval { get; set; }

        public bool DieOnNack { get; set; }

        /// <summary>
        /// Both intervals are milliseconds, as Timer.Interval uses them: 7200000 is two hours and
        /// 30000 is thirty seconds.
        /// </summary>
        public static double DefaultTimeoutInterval { get { return 7200000; } }

        public static double DefaultReconnectInterval { get { return 30000; } }

        public string Machine
        {
            get { return _machine; }
            // A null value falls back to the MimedorTableServers config entry for this service; if
            // that is empty too, the machine stays as it was.
            set
            {
                if (value != null)
                {
                    _machine = value;
                    return;
                }

                string configured = new ConfigSection("MimedorTableServers").GetValue(_service, "");
                if (configured != "")
                    _machine = configured;
            }
        }

        protected MimedorTable(ToolkitApp app, string service, string topic, string machine = null)
            : base()
        {
            _tracker = new Tracker(this);

            DieOnNack = false;
            TimeoutInterval = DefaultTimeoutInterval;
            ReconnectInterval = DefaultReconnectInterval;
            UseQueuedAsyncThreading = true;

            // Turns symbol-error checking on only for a ClientAdapterToolkitApp whose service
            // matches TA_SRV in any letter case.
            CheckForSymbolErrors = (app is ClientAdapterToolkitApp && service.ToUpper() == "TA_SRV");

            _app = app;
            _service = service;
            _topic = topic;
            // Assigned last because a null machine triggers a config lookup keyed by _service.
            Machine = machine;
        }


        /// <summary>
        /// Dispose(false) does nothing, because all cleanup sits under the disposing branch.
        /// </summary>
        ~MimedorTable() { Dispose(false); }

        /// <summary>
        /// Instruct the Domain object to stop subscribing to a particular security.
        /// </summary>
        /// <param name="tql">The TQL string of the security to stop subscribing to</param>
        public virtual void UnadviseData(string tql)
        {
            // Drops every remembered item with this exact string even when not Live, so the next
            // Start will not resubscribe it.
            _items = (from item in _items where item.Item != tql select item).ToList();
            if (_state != State.Live)
                return;
            _query.Unadvise(tql);

        }

        /// <summary>
        /// Tells the Domain object to subscribe to specific security updates
        /// </summary>
        /// <param name="tql">The TQL string of the security to subscribe to</param>
        /// <param name="wantInitial">True to REQUEST the initial data snapshot (Though, whether you get one or not is still up the server)</param>
        /// <param name="wantDead">True to ADVISE for future live data updates</param>
        public virtual void WantData(string tql, bool wantInitial = true, bool wantDead = false)
        {
            // Before Live, the item is only remembered for the next Start. Once Live, it is sent
            // at once but not remembered, so a reconnect will not restore it. wantDead maps to
            // advise.
            WantData(tql, wantInitial, wantDead, _state != State.Live, _state == State.Live);
        }

        /// <summary>
        /// wantOnConnect remembers the item for every later Start, and wantNow sends it
        /// immediately; both may be true.
        /// </summary>
        public virtual void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {

            if (tql == null)
                throw new ArgumentNullException();

            if (_state != State.Live && wantNow)
                throw new ToolkitException("You may only set wantNow=true when the table is already connected.");

            var item = new DataItem(tql, request, advise);

            // Duplicates are not filtered, so adding the same tql twice advises or requests it
            // twice on Start.
            if (wantOnConnect)
                _items.Add(item);

            if (_state == State.Live)
            {
                if (wantNow)
                {
                    if (item.Advise && _query != null)
                    {
                        _query.Advise(item.Item);
                    }
                    if (item.Request && _query != null)
                    {
                        _query.Request(item.Item);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the WantData default, this always remembers the item and also sends it right away
        /// when Live; it is rejected while Connecting.
        /// </summary>
        protected void AddItem(DataItem item)
        {
            if (_state == State.Connecting)
                throw new ToolkitException("cannot add items while connecting");
            if (item == null)
                throw new ArgumentNullException();

            _items.Add(item);

            if (_state == State.Live)
            {
                if (item.Advise && _query != null)
                {
                    _query.Advise(item.Item);
                }
                if (item.Request && _query != null)
                {
                    _query.Request(item.Item);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A second call returns early. Setting _disposed first keeps any later Stop2(true) from
        /// arming a reconnect, and clearing the events first means Stop2's move to Dead reaches no
        /// OnDead subscriber.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_disposed)
                    return;

                lock (_lock)
                {
                    _disposed = true;
                }

                //Free EventHandler references
                if (OnLive != null)
                    OnLive = null;
                if (OnDead != null)
                    OnDead = null;
                if (OnLive2 != null)
                    OnLive2 = null;

                Stop2();

                if (_threadModel != null)
                {
                    if (_threadModel is QueuedAsyncThreading)
                        ((QueuedAsyncThreading)_threadModel).Dispose();
                    _threadModel = null;
                }

                if (_tracker != null)
                {
                    _tracker.Dispose();
                    _tracker = null;
                }
            }
        }

        /// <summary>
        /// Invoke re-enters this method on the form thread and waits for it. Setting the same state
        /// again raises nothing. Live raises events only when there is no app or the query reports
        /// Connected; OnLive2 subscribers therefore see all startup data already handled.
        /// </summary>
        private void SetState(MimedorTable.State state)
        {
            if (_form != null && _form.InvokeRequired)
                _form.Invoke(new Action<MimedorTable.State>(SetState), state);
            else if (_state != state)
            {
                _state = state;
                // With no app, _query is never created, and the short-circuit avoids touching it.
                if (_state == MimedorTable.State.Live && (_app == null || _query.Connected))
                {
                    OnLive.Raise(this, EventArgs.Empty);
                    KeyValuePair<DataEventArgs, bool> v;
                    while (_queuedDataQueue.TryDequeue(out v))
                        RaiseOnRawData(v.Key.Item, v.Key.Data, v.Value);
                    OnLive2.Raise(this, EventArgs.Empty);
                }
                else if (_state == MimedorTable.State.Dead)
                    OnDead.Raise(this, EventArgs.Empty);
            }


        }

        /// <summary>
        /// Either OnLive2 or OnDead releases the wait. The handlers are attached before Start
        /// because Start can reach Live or Dead synchronously. It returns false on timeout or
        /// death.
        /// </summary>
        public bool StartAndWait(int waitTimeMilliseconds, Form form)
        {
            using (ManualResetEvent evt = new ManualResetEvent(false))
            {
                //Fire the OnKilled event when disconnected that will set the value of evt
                EventHandler<EventArgs> onKilled =
                    delegate(object e, EventArgs a)
                    {
                        evt.Set();
                    };

                EventHandler<EventArgs> onConnected =
                    delegate(object e, EventArgs a)
                    {
                        evt.Set();
                    };

                OnLive2 += onConnected;
                OnDead += onKilled;

                //Start it
                Start(form);

                bool signalled = evt.WaitOne(waitTimeMilliseconds);

                OnLive2 -= onConnected;
                OnDead -= onKilled;

                // Connected is checked because OnDead also signals the event.
                return signalled && this.Connected;
            }
        }

        public bool StartAndWait(int waitTimeMilliseconds)
        {
            return (StartAndWait(waitTimeMilliseconds, null));
        }

        public bool Connected
        {
            get { return (_state == State.Live); }
        }

        public void SetUserToken(string glx2)
        {
            _glx2Token = glx2;
        }

        public void Start()
        {
            Start(null);
        }

        public void Start(Form form)
        {
            if (_state == State.Connecting || _state == State.Live)
                throw new ToolkitException("DataCache already started");

            _form = form;
            // Cancels any pending reconnect so it cannot call Start a second time.
            cleanupReconnectTimer();

            if (_app != null)
            {
                if (_threadModel == null)
                {
                    if (form == null)
                    {
                        if (UseQueuedAsyncThreading)
                            _threadModel = new QueuedAsyncThreading();
                        else
                            _threadModel = new FreeAsyncThreading();

                    }
                    else
                        _threadModel = new MessageLoopAsyncThreading(form);
                }

                // Each Start gets a fresh query and wires its handlers; Stop2 disposes the
                // previous one.
                _query = _app.GetAsyncQuery(_machine, _service, _topic, _threadModel);
                _query.OnAdviseData += _query_OnAdviseData;
                _query.OnRequestData += _query_OnRequestData;
                _query.OnOtherAck += _query_OnOtherAck;
                _query.OnTerminate += _query_OnTerminate;

                try
                {
                    if (_glx2Token != null)
                    {
                        // A refused or throwing connect goes through Stop2(true): the state
                        // becomes Dead and a reconnect is armed, but that timer restarts only
                        // sessions without a token.
                        if (!_query.Connect(_glx2Token))
                        {
                            Stop2(true);
                            return;
                        }
                    }
                    else
                    {
                        if (!_query.Connect())
                        {
                            Stop2(true);
                            return;
                        }
                    }
                }
                catch (TalipcException)
                {
                    Stop2(true);
                    return;
                }
            }

            // Entering Connecting before subscribing lets replies that arrive during the loop
            // reach the Connecting branch of the handlers instead of being ignored.
            SetState(MimedorTable.State.Connecting);

            foreach (var item in _items)
            {
                if (item.Advise)
                {
                    // Marks the item pending before sending, so a fast acknowledgment finds its
                    // entry.
                    lock (_advPending)
                        _advPending[item.Item] = true;
                    if (_query != null)
                        _query.Advise(item.Item);
                }

                if (item.Request)
                {
                    lock (_reqPending)
                        _reqPending[item.Item] = true;
                    if (_query != null)
                        _query.Request(item.Item, default(DataFormat), false);
                }
            }

            // With nothing pending this goes Live at once and no timer is created.
            checkStartupResults(false);

            // Otherwise a one-shot timer of TimeoutInterval gives up through
            // checkStartupResults(true).
            if (_state != State.Live)
            {
                _checkResponseTimer = new Timer();
                _checkResponseTimer.Interval = TimeoutInterval;
                _checkResponseTimer.AutoReset = false;
                _checkResponseTimer.Elapsed += _checkResponseTimer_Elapsed;
                _checkResponseTimer.Start();
            }
        }

        public void Stop()
        {
            Stop2();
        }

        /// <summary>
        /// Runs in this order: cancel timers, discard queued startup data, clear pending sets,
        /// dispose the query under _lock, move to Dead (raising OnDead), then arm a reconnect if
        /// asked. It is called from timers, query callbacks and Dispose.
        /// </summary>
        private void Stop2(bool reconnect = false)
        {
            cleanupCheckResponseTimer();
            cleanupReconnectTimer();

            //destroy anything left in the queue
            KeyValuePair<DataEventArgs, bool> v;
            while (_queuedDataQueue.TryDequeue(out v)) { }

            lock (_reqPending)
                _reqPending.Clear();
            lock (_advPending)
                _advPending.Clear();

            lock (_lock)
            {
                if (_query != null)
                {
                    _query.Dispose();
                    _query = null;
                }
            }
            SetState(State.Dead);

            lock (_lock)
            {
                if (reconnect && !_disposed)
                {
                    // One-shot timer firing after ReconnectInterval milliseconds.
                    _reconnectTimer = new Timer { Interval = ReconnectInterval, };
                    _reconnectTimer.Elapsed += _reconnectTimer_Elapsed;
                    _reconnectTimer.AutoReset = false;
                    _reconnectTimer.Start();
                }
            }
        }

        private void _reconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Restarts only if still Dead and no user token was set.
            cleanupReconnectTimer();
            if (_state == State.Dead && _glx2Token == null)
                Start();
        }

        private void _checkResponseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            cleanupCheckResponseTimer();
            checkStartupResults(true);
        }

        private void cleanupCheckResponseTimer()
        {
            // Taking the timer and nulling the field first makes a later call find null and do
            // nothing.
            var timer = _checkResponseTimer;
            _checkResponseTimer = null;

            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        private void cleanupReconnectTimer()
        {
            lock (_lock)
            {
                var timer = _reconnectTimer;
                _reconnectTimer = null;

                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                }
            }
        }

        /// <summary>
        /// Goes Live when connected (or without an app) and both pending sets are empty. With
        /// final=true, used by the timeout, it logs and stops with reconnect instead. Stop2 already
        /// sets Dead, so the following SetState changes nothing.
        /// </summary>
        protected internal void checkStartupResults(bool final)
        {
            if ((_app == null || _query.Connected) && _reqPending.Count == 0 && _advPending.Count == 0)
            {
                cleanupCheckResponseTimer();
                SetState(MimedorTable.State.Live);
            }
            else if (final)
            {
                MessageAppEx.LogSev(Severity.Warning, "MimedorTable ({0}.{1}) simulating disconnect because initial data never received.", _service, _topic);
                Stop2(true);
                SetState(MimedorTable.State.Dead);
            }
        }

        /// <summary>
        /// Scans every field of every row and reports the first G_JA_STATUS field whose type is
        /// IntScalar; error stays 0 when none is found.
        /// </summary>
        protected internal bool FindSymbolError(IDataBlock block, out int error)
        {
            error = 0;

            foreach (var row in block)
                foreach (var field in row)
                {
                    if (field.FieldInfo.ID == (int)GenericFieldInfos.GenericFieldID.G_JA_STATUS && field.Type == FieldType.IntScalar)
                    {
                        error = field.IntValue;
                        return true;
                    }
                }

            return false;
        }

        /// <summary>
        /// An error of 9 is handled like termination, stopping and scheduling a reconnect, and the
        /// data is swallowed. An error of 12 is swallowed without disconnecting. Any other value,
        /// or no status field, lets the data through.
        /// </summary>
        private bool DoCheckSymbolError(object sender, DataEventArgs e)
        {
            if (_checkForSymbolErrors)
            {
                var block = e.Data.GetDataAsBlock();
                int err;
                if (FindSymbolError(block, out err))
                {
                    if (err == 9)
                    {
                        _query_OnTerminate(sender, EventArgs.Empty);
                        return true;
                    }
                    else if (err == 12)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// While Live, the data is raised at once as request data. While Connecting, every page is
        /// queued, but the item leaves the pending set only on its last page, after which startup
        /// completion is checked. In other states the data is dropped.
        /// </summary>
        public virtual void _query_OnRequestData(object sender, DataEventArgs e)
        {
            if (_checkForSymbolErrors)
                if (DoCheckSymbolError(sender, e))
                    return;

            if (_state == State.Live)
                RaiseOnRawData(e.Item, e.Data, true);
            else if (_state == State.Connecting)
                lock (_reqPending)
                {
                    if (!e.NotLastPage)
                        _reqPending.Remove(e.Item);
                    QueueData(e, true);
                    checkStartupResults(false);
                }
        }

        protected void QueueData(DataEventArgs e, bool isRequestData)
        {
            _queuedDataQueue.Enqueue(new KeyValuePair<DataEventArgs, bool>(e, isRequestData));
        }

        /// <summary>
        /// During Connecting, advise data for an item whose request is still pending is discarded
        /// rather than queued. Any other advise data is queued without affecting startup
        /// completion.
        /// </summary>
        public void _query_OnAdviseData(object sender, DataEventArgs e)
        {
            if (_checkForSymbolErrors)
                if (DoCheckSymbolError(sender, e))
                    return;

            if (_state == State.Live)
                RaiseOnRawData(e.Item, e.Data, false);
            else if (_state == State.Connecting)
            {
                lock (_reqPending)
                {
                    if (_reqPending.ContainsKey(e.Item))
                        return;
                }
                QueueData(e, false);
            }
        }

        /// <summary>
        /// OnAck is raised for every acknowledgment in any state. A set 0x8000 bit in Status counts
        /// as a positive acknowledgment; a clear bit counts as a NACK.
        /// </summary>
        public void _query_OnOtherAck(object sender, AckEventArgs e)
        {
            OnAck.Raise(this, e);
            if (_state == MimedorTable.State.Connecting)
            {
                if ((e.Status & 0x8000) != 0)
                {
                    lock (_advPending)
                    {
                        // Remove fails when the acknowledgment is for an item not pending an
                        // advise, for example one already acknowledged; that case is only logged
                        // at Info.
                        if (_advPending.Remove(e.Item) == true)
                            checkStartupResults(false);
                        else
                            MessageAppEx.LogSev(Severity.Info, @"Attempt to remove item ""{0}"" from pending advise list failed.", e.Item);
                    }
                }
                else
                {
                    if (DieOnNack)
                    {
                        MessageAppEx.LogSev(Severity.Warning, "MimedorTable ({0}.{1}) simulating disconnect because a NACK was received for initial data {2}.", _service, _topic, e.Item);
                        Stop2(true);
                    }
                    else
                    {
                        MessageAppEx.LogSev(Severity.Warning, "MimedorTable ({0}.{1}) got a NACK instead of initial data {2}.", _service, _topic, e.Item);
                        lock (_advPending)
                        {
                            // Without DieOnNack, a NACKed advise is still cleared from the pending
                            // set so it does not hold up startup.
                            if (_advPending.Remove(e.Item))
                                checkStartupResults(false);
                        }
                    }
                }
            }
            else if (_state == MimedorTable.State.Live && (e.Status & 0x8000) == 0)
            {
                if (DieOnNack)
                {
                    MessageAppEx.LogSev(Severity.Warning, "MimedorTable ({0}.{1}) simulating disconnect because a NACK was received for ongoing data {2}.", _service, _topic, e.Item);
                    Stop2(true);
                }
                else
                    MessageAppEx.LogSev(Severity.Warning, "MimedorTable ({0}.{1}) got a NACK instead of ongoing data {2}.", _service, _topic, e.Item);
            }
        }

        public void _query_OnTerminate(object sender, EventArgs e)
        {
            // Ends the session and, for sessions without a token, schedules a reconnect.
            Stop2(true);
        }

        public bool Live { get { return this._state == State.Live; } }

        public event EventHandler<RawDataEventArgs> OnRawData;

        public event EventHandler<Exception> OnError;

        /// <summary>
        /// Logs at Critical first, then passes the exception to OnError if anyone subscribed.
        /// </summary>
        public virtual void OnExceptionOccurred(Exception e)
        {
            MessageAppEx.LogSev(Severity.Critical, e.ToString());
            if (OnError != null)
                OnError(this, e);
        }

        public class RawDataEventArgs : EventArgs
        {
            public RawDataEventArgs(string item, RawData data, bool isRequestData)
            {
                this.Item = item;
                this.Data = data;
                this.IsRequestData = isRequestData;
            }

            public string Item { get; private set; }
            public RawData Data { get; private set; }
            public bool IsRequestData { get; private set; }
            /// <summary>
            /// Defaults to false, so an OnRawData subscriber must set it to true for the typed
            /// RaiseOnData path to run as well.
            /// </summary>
            public bool ShouldRaiseOnData { get; set; }
        }

        /// <summary>
        /// Without an OnRawData subscriber, RaiseOnData always runs. Exceptions from either path go
        /// to OnExceptionOccurred rather than the caller, so one failing packet does not stop
        /// SetState from draining the rest of the queue.
        /// </summary>
        private void RaiseOnRawData(string item, RawData data, bool isRequestData)
        {
            try
            {
                if (OnRawData != null)
                {
                    var args = new RawDataEventArgs(item, data, isRequestData);
                    OnRawData(this, args);
                    if (!args.ShouldRaiseOnData)
                        return;
                }

                RaiseOnData(item, data.GetDataAsBlock(), isRequestData);
            }
            catch (Exception ex)
            {
                OnExceptionOccurred(ex);
            }
        }

        /// <summary>
        /// Subclass hook that receives the data already decoded into a block.
        /// </summary>
        protected abstract void RaiseOnData(string item, IDataBlock block, bool isRequestData);

        public event EventHandler<AckEventArgs> OnAck;

        /// <summary>
        /// Replaces the previous set; calling it with no IDs makes WhatClause return "*".
        /// </summary>
        public void SetWhat(params int[] fids)
        {
            _what.Clear();
            foreach (var fid in fids)
                _what[fid] = true;
        }

        /// <summary>
        /// IDs come out sorted ascending and comma-joined: SetWhat(30, 4, 30) gives "4,30".
        /// </summary>
        public string WhatClause
        {
            get
            {
                if (_what.Count == 0)
                    return "*";

                var whatlist = new List<int>(_what.Keys);
                whatlist.Sort();
                string[] fieldsAsStrings = new string[whatlist.Count];
                for (int i = 0; i < whatlist.Count; i++)
                    fieldsAsStrings[i] = whatlist[i].ToString();

                return String.Join(",", fieldsAsStrings);
             }
        }

        /// <summary>
        /// Requires Live; packs the rows into a DataBlock and pokes it to the item in binary form.
        /// </summary>
        public void Send(string item, params Row[] rows)
        {
            if (_state != State.Live)
                throw new TableNotLiveException();

            _query.Poke(item, new DataBlock(rows).ConvertToBinary());
        }

        protected internal enum State
        {
            Initial, Connecting, Live, Dead
        }
    }
}

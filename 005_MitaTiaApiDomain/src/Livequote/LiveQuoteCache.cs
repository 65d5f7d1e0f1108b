/*
 * Keeps a reference-counted set of watched symbols on top of a LiveQuoteTable feed, holding for
 * each symbol the latest merged quote record and a state. Adding the first reference to a name
 * sends an ADDWATCH to a per-instance watch list plus a snapshot request when connected. When the
 * feed comes live, the list is advised and every cached symbol is re-attached. When it dies, every
 * symbol is cleared and marked Dead. Raw data is parsed into records, which are merged into
 * Symbol.Data and then raise the per-symbol and cache-wide OnUpdate. GetSymbol and GetSymbols take
 * a temporary reference, wait for a request response and release the reference.
 */
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MitaTia.Api.Domain.Livequote
{
    public class LiveQuoteCache : IDisposable
    {
        private LiveQuoteTable _lq;
        /// <summary>
        /// Starts at 1 and is incremented before use, so the first cache gets instance number 2 and
        /// the list name "LQCache2". Being static keeps list names distinct between caches in one
        /// process.
        /// </summary>
        private static int _numInstances = 1;
        readonly int _instanceNum;
        /// <summary>
        /// The server-side watch list that the ADDWATCH and DELETEWATCH commands and the LIVEQUOTE
        /// advise in OnLqLive all refer to.
        /// </summary>
        readonly string _qlistName;

        /// <summary>
        /// Keyed by symbol name; OnLqRecord looks incoming records up by DispName, so records whose
        /// DispName differs from the added name are ignored.
        /// </summary>
        readonly ConcurrentDictionary<string, Symbol> _symbols = new ConcurrentDictionary<string, Symbol>();

        /// <summary>
        /// Updated through Interlocked from the ack handler attached in OnLqLive; only ADDWATCH
        /// commands are counted.
        /// </summary>
        private int _numAcks;
        private int _numNacks;
        /// <summary>
        /// Static, so the per-property MapField lookup is shared by all caches.
        /// </summary>
        private static readonly ConcurrentDictionary<PropertyInfo, bool> _isMapped = new ConcurrentDictionary<PropertyInfo, bool>();
        /// <summary>
        /// Guards the reference counts in AddSymbol and DeleteSymbol; the commands to the table are
        /// sent after the lock is released.
        /// </summary>
        private readonly object _lock = new object();

        public int NumSymbols
        {
            get
            {
                lock (_symbols)
                {
                    return _symbols.Count;
                }
            }
        }

        public int NumSymbolsAcked { get { return _numAcks; } }
        public int NumSymbolsNacked { get { return _numNacks; } }

        /// <summary>
        /// Reads as 0 once Dispose has cleared the table.
        /// </summary>
        public int QueueSize
        {
            get
            {
                if (_lq != null)
                {
                    return _lq.QueueSize;
                }
                else
                {
                    return 0;
                }
            }
        }

        private double _timeoutInterval = MimedorTable.DefaultTimeoutInterval;

        /// <summary>
        /// The value is always stored, but it is forwarded to the table only while one exists.
        /// </summary>
        public double TimeoutInterval
        {
            get
            {
                return _timeoutInterval;
            }
            set
            {
                _timeoutInterval = value;
                if (_lq != null)
                {
                    _lq.TimeoutInterval = value;
                }
            }
        }

        private double _reconnectInterval = MimedorTable.DefaultReconnectInterval;

        public double ReconnectInterval
        {
            get
            {
                return _reconnectInterval;
            }
            set
            {
                _reconnectInterval = value;
                if (_lq != null)
                {
                    _lq.ReconnectInterval = value;
                }
            }
        }

        /// <summary>
        /// Reads as null after Dispose, and a set after Dispose is ignored.
        /// </summary>
        public string Machine
        {
            get
            {
                if (_lq != null)
                {
                    return _lq.Machine;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (_lq != null)
                {
                    _lq.Machine = value;
                }
            }
        }

        /// <summary>
        /// These are public delegate fields started with empty delegates, so they can be invoked
        /// without a null check; assigning with = replaces every existing subscriber.
        /// </summary>
        public EventHandler<SymbolUpdateEventArgs> OnUpdate = delegate { };
        public EventHandler<EventArgs> OnLive = delegate { };
        public EventHandler<EventArgs> OnDead = delegate { };

        /// <summary>
        /// Creates and wires up the table but does not start it; Start must be called before any
        /// live or data events arrive.
        /// </summary>
        public LiveQuoteCache(string machine = null, string service = "TA_SRV")
        {
            var app = ToolkitApp.TheApp;
            _instanceNum = Interlocked.Increment(ref _numInstances);
            _qlistName = $"LQCache{_instanceNum}";
            _lq = new LiveQuoteTable(app, machine, service)
            {
                CheckForSymbolErrors = false
            };
            _lq.OnRawData += OnLqRawData;
            _lq.OnLive2 += OnLqLive;
            _lq.OnDead += OnLqDead;
        }

        public void Stop()
        {
            _lq?.Stop();
        }

        public void Start()
        {
            _lq?.Start();
        }

        /// <summary>
        /// Only the transition from zero to one reference sends commands, and only while connected.
        /// For example, two calls for "X" leave NumReferences at 2 with a single ADDWATCH. Names
        /// added while disconnected are attached later by OnLqLive.
        /// </summary>
        public void AddSymbol(string name)
        {
            bool realAdvise;
            lock (_lock)
            {
                if (!_symbols.TryGetValue(name, out var info))
                {
                    info = new Symbol(name);
                    _symbols.TryAdd(name, info);
                }
                info.NumReferences++;
                realAdvise = info.NumReferences == 1;
            }
            if (realAdvise && _lq.Connected)
            {
                AddAdvise(name);
            }
        }

        /// <summary>
        /// Counts each array entry, so a name repeated in the array gains two references. If any
        /// name reached one reference, the whole array goes out in one ADDWATCH and one request.
        /// </summary>
        public void AddSymbol(string[] symbols)
        {
            bool needToAdvise = false;
            lock (_lock)
            {
                foreach (string symbol in symbols)
                {
                    if (!_symbols.TryGetValue(symbol, out var info))
                    {
                        info = new Symbol(symbol);
                        _symbols.TryAdd(symbol, info);
                    }
                    info.NumReferences++;
                    if (info.NumReferences == 1)
                    {
                        needToAdvise = true;
                    }
                }
            }
            if (needToAdvise && _lq.Connected)
            {
                AddAdvise(symbols);
            }
        }

        /// <summary>
        /// Unknown names are ignored. At zero references the entry is removed from the cache and a
        /// DELETEWATCH is sent if connected.
        /// </summary>
        public void DeleteSymbol(string name)
        {
            bool realCancel = false;
            lock (_lock)
            {
                if (_symbols.TryGetValue(name, out var info))
                {
                    info.NumReferences--;
                    if (info.NumReferences == 0)
                    {
                        _symbols.TryRemove(name, out info);
                        realCancel = true;
                    }
                }
            }
            if (realCancel && _lq.Connected)
            {
                RemoveAdvise(name);
            }
        }

        public void DeleteSymbol(string[] symbols)
        {
            var toCancel = new List<string>();
            lock (_lock)
            {
                foreach (string symbol in symbols)
                {
                    if (_symbols.TryGetValue(symbol, out var info))
                    {
                        info.NumReferences--;
                        if (info.NumReferences == 0)
                        {
                            _symbols.TryRemove(symbol, out info);
                            toCancel.Add(symbol);
                        }
                    }
                }
            }
            if (toCancel.Count > 0 && _lq.Connected)
            {
                // Cancels only the names that reached zero references.
                RemoveAdvise(toCancel.ToArray());
            }
        }

        /// <summary>
        /// Raises the cache-wide OnDead first, then clears Data and marks each symbol Dead. Entries
        /// and their counts are kept, so OnLqLive can re-attach them when the feed returns.
        /// </summary>
        private void OnLqDead(object sender, EventArgs e)
        {
            OnDead(this, e);
            foreach (var symbol in _symbols.Values)
            {
                var args = new SymbolUpdateEventArgs(symbol, null, false);
                symbol.Data = null;
                symbol.State = SymbolState.Dead;
                symbol.OnDead(this, args);
            }
        }

        /// <summary>
        /// Attaches the ack handlers to the query on each live event, raises OnLive, and advises
        /// the watch list. It then re-attaches each cached symbol one at a time.
        /// </summary>
        private void OnLqLive(object sender, EventArgs e)
        {
            _lq.Query.OnExecuteAck += delegate (object e2, AckEventArgs a) {
                // A Status with bit 0x8000 clear is treated as a nack. Every such nack is logged,
                // but only ADDWATCH nacks are counted.
                if ((a.Status & 0x8000) == 0)
                {
                    if (a.Item.StartsWith("[ADDWATCH"))
                    {
                        Interlocked.Increment(ref _numNacks);
                    }
                    MessageAppEx.LogSev(Severity.Warning, "LIVEQUOTECACHE GOT EXEC NACK FOR {0}", a.Item);
                }
                else
                {
                    if (a.Item.StartsWith("[ADDWATCH"))
                    {
                        Interlocked.Increment(ref _numAcks);
                    }
                }
            };
            _lq.Query.OnOtherAck += delegate (object e2, AckEventArgs a) {
                if ((a.Status & 0x8000) == 0)
                {
                    MessageAppEx.LogSev(Severity.Warning, "LIVEQUOTECACHE GOT OTHER NACK FOR {0}", a.Item);
                }
            };
            OnLive(this, e);
            // A single advise on the list name streams updates for every symbol attached to the
            // list.
            var cmd = $"LIVEQUOTE;*;9034='{_qlistName}'";
            _lq.Query.Advise(cmd);
            foreach (var symbol in _symbols.Values)
            {
                var args = new SymbolUpdateEventArgs(symbol, null, false);
                symbol.OnLive(this, args);
                AddAdvise(symbol.Name);
            }
        }

        private void AddAdvise(string name)
        {
            // A single name is inserted unquoted, whereas the array overload quotes each name.
            var attachCmd = $"[ADDWATCH(LIVEQUOTE,{_qlistName},{name})]";
            _lq.Query.Execute(attachCmd);
            // The request returns a snapshot that reaches OnLqRecord with isRequestData true. That
            // response sets Data, which lets later streamed updates through, and it is what a
            // Waiter waits for.
            var cmd = _lq.TqlForBidAskTrade(name, null);
            _lq.Query.Request(cmd);
        }

        private void AddAdvise(string[] symbols)
        {
            // For example, {"A","B"} gives "[ADDWATCH(LIVEQUOTE,LQCache2,'A','B')]".
            var arg = string.Join(",", symbols.Select(symbol => $"'{symbol}'"));
            var attachCmd = $"[ADDWATCH(LIVEQUOTE,{_qlistName},{arg})]";
            _lq.Query.Execute(attachCmd);
            var cmd = _lq.TqlForBidAskTrade(symbols, null);
            _lq.Query.Request(cmd);
        }

        private void RemoveAdvise(string name)
        {
            var detachCmd = $"[DELETEWATCH(LIVEQUOTE,{_qlistName},{name})]";
            _lq.Query.Execute(detachCmd);
        }

        /// <summary>
        /// Removal only detaches the names from the list and sends no request.
        /// </summary>
        private void RemoveAdvise(string[] symbols)
        {
            var arg = string.Join(",", symbols.Select(symbol => $"'{symbol}'"));
            var detachCmd = $"[DELETEWATCH(LIVEQUOTE,{_qlistName},{arg})]";
            _lq.Query.Execute(detachCmd);
        }

        /// <summary>
        /// The result is cached per PropertyInfo. Concurrent first calls compute the same value,
        /// and TryAdd keeps whichever arrives first.
        /// </summary>
        private bool IsMapField(PropertyInfo p)
        {
            if (_isMapped.TryGetValue(p, out var value))
            {
                return value;
            }
            var isMapped = false;
            foreach (var att in p.GetCustomAttributes(false))
            {
                if (att is MapField)
                {
                    isMapped = true;
                }
            }
            _isMapped.TryAdd(p, isMapped);
            return isMapped;
        }

        /// <summary>
        /// Clears SymbolError, then copies every MapField property of upd that is non-null onto
        /// rec. Null fields in an update leave the old values in place, so rec keeps the latest
        /// known value of each field.
        /// </summary>
        protected virtual void UpdateRecord(LivequoteRecord rec, LivequoteRecord upd)
        {
            rec.SymbolError = null;
            foreach (var p in rec.GetType().GetProperties())
            {
                if (IsMapField(p))
                {
                    var val = p.GetValue(upd, BindingFlags.GetProperty, null, null, null);
                    if (val != null)
                    {
                        p.SetValue(rec, val, BindingFlags.SetProperty, null, null, null);
                    }
                }
            }
        }

        protected virtual void OnLqRawData(object sender, MimedorTable.RawDataEventArgs e)
        {
            // Turns off the table's own data raising and parses the block here instead, passing
            // each record and the request flag to OnLqRecord.
            e.ShouldRaiseOnData = false;
            var recs = new DataEventArgs<LivequoteRecord>(e.Data.GetDataAsBlock(), e.IsRequestData, e.Item);
            foreach (var rec in recs)
            {
                OnLqRecord(rec, e.IsRequestData);
            }
        }

        /// <summary>
        /// Trace for symbol "X" added with Data null: a streamed update is dropped; the request
        /// response becomes Data and sets the state to Live; later streamed updates are merged by
        /// UpdateRecord. The args carry the raw update record, not the merged one.
        /// </summary>
        protected void OnLqRecord(LivequoteRecord lq, bool isRequestData)
        {
            if (_symbols.TryGetValue(lq.DispName, out var symbol))
            {
                if (symbol.Data == null && !isRequestData)
                {
                    return;
                }
                // A streamed record whose SymbolError is 12 is dropped; on a request response it
                // is still stored.
                if (lq.SymbolError.HasValue &&
                    lq.SymbolError.Value == 12 &&
                    !isRequestData)
                {
                    return;
                }
                if (symbol.Data == null)
                {
                    // The first accepted record is stored as is and becomes the record that later
                    // updates merge into.
                    symbol.Data = lq;
                }
                else
                {
                    UpdateRecord(symbol.Data, lq);
                }
                symbol.State = SymbolState.Live;
                var args = new SymbolUpdateEventArgs(symbol, lq, isRequestData);
                symbol.OnUpdate(this, args);
                OnUpdate(this, args);
            }
        }

        public class SymbolUpdateEventArgs : EventArgs
        {
            public SymbolUpdateEventArgs(Symbol symbol, LivequoteRecord updateData, bool response)
            {
                SymbolData = symbol;
                UpdateData = updateData;
                Response = response;
            }

            public Symbol SymbolData { get; private set; }
            public LivequoteRecord UpdateData { get; private set; }
            public bool Response { get; private set; }
        }

        /// <summary>
        /// New at construction; Live after any accepted record; TimedOut when GetSymbol's wait ends
        /// without Data; Received when a GetSymbol or GetSymbols reference was the last one; Dead
        /// after the feed dies or when not connected.
        /// </summary>
        public enum SymbolState
        {
            New,
            Received,
            TimedOut,
            Live,
            Dead
        }
        public class Symbol
        {
            public Symbol(string name, LivequoteRecord data = null)
            {
                Name = name;
                Data = data;
                State = SymbolState.New;
            }

            public string Name { get; private set; }
            public LivequoteRecord Data { get; internal set; }
            public SymbolState State { get; internal set; }

            /// <summary>
            /// Changed only under the owning cache's _lock.
            /// </summary>
            internal int NumReferences;

            public EventHandler<SymbolUpdateEventArgs> OnUpdate = delegate { };
            public EventHandler<EventArgs> OnLive = delegate { };
            public EventHandler<EventArgs> OnDead = delegate { };
        }

        /// <summary>
        /// When disconnected, returns a new Dead Symbol that is not added to the cache. A cached
        /// Live symbol is returned without waiting. Otherwise the method takes a temporary
        /// reference, waits for a request response (-1 waits indefinitely) and releases the
        /// reference, so the returned object may no longer be in the cache.
        /// </summary>
        public LiveQuoteCache.Symbol GetSymbol(string name, int waitInMilliseconds = -1)
        {
            if (!_lq.Connected)
            {
                return new Symbol(name)
                {
                    State = SymbolState.Dead
                };
            }

            if (_symbols.TryGetValue(name, out var info))
            {
                if (info.State == SymbolState.Live)
                {
                    return info;
                }
            }
            AddSymbol(name);
            if (!_symbols.TryGetValue(name, out info))
            {
                throw new ApplicationException("symbol unexpectedly removed");
            }
            using (var wt = new Waiter())
            {
                info.OnUpdate += wt.OnUpdate;
                // The wait is skipped if Data is already set. The event is set only by an update
                // whose Response flag is true.
                if (info.Data == null)
                {
                    wt.Event.WaitOne(waitInMilliseconds);
                }
                info.OnUpdate -= wt.OnUpdate;
                if (info.Data == null)
                {
                    info.State = SymbolState.TimedOut;
                }
            }
            DeleteSymbol(name);
            // No other holder kept the symbol, so its entry was removed, and Received marks that
            // it will get no further updates.
            if (info.NumReferences == 0 && info.State == SymbolState.Live)
            {
                info.State = SymbolState.Received;
            }
            return info;
        }

        public LiveQuoteCache.Symbol TryGetSymbol(string name)
        {
            if (_symbols.TryGetValue(name, out var info))
            {
                return info;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// The event is set only by request responses. The shared lock keeps Set and Dispose apart,
        /// so an update arriving after Dispose sees a null Event.
        /// </summary>
        private class Waiter : IDisposable
        {
            public ManualResetEvent Event = new ManualResetEvent(false);

            public void OnUpdate(object obj, SymbolUpdateEventArgs args)
            {
                lock (_disposeLock)
                {
                    if (args.Response && Event != null)
                    {
                        Event.Set();
                    }
                }
            }

            private readonly object _disposeLock = new object();

            public void Dispose()
            {
                lock (_disposeLock)
                {
                    if (Event != null)
                    {
                        Event.Dispose();
                        Event = null;
                    }
                }
            }
        }
        /// <summary>
        /// Repeated names are collected once, and a blank name throws ArgumentException. Cached
        /// Live symbols go straight into the result, while the others are added with a temporary
        /// reference and a Waiter at the same index in newSymbols and waiters.
        /// </summary>
        public Dictionary<string, LiveQuoteCache.Symbol> GetSymbols(IEnumerable<string> names, int waitInMilliseconds = -1)
        {
            if (!_lq.Connected)
            {
                return names.Select((x) => {
                    return new Symbol(x)
                    {
                        State = SymbolState.Dead
                    };
                }).ToDictionary((x)=> x.Name, (x)=>x);
            }

            var resultDictionary = new Dictionary<string, Symbol>();
            var newSymbols = new List<Symbol>();
            var waiters = new List<Waiter>();
            foreach (var name in names)
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("symbol name cannot be empty");
                }
                if (!resultDictionary.ContainsKey(name))
                {
                    if (!_symbols.TryGetValue(name, out var info) || info.State != SymbolState.Live)
                    {
                        AddSymbol(name);
                        if (!_symbols.TryGetValue(name, out info))
                        {
                            throw new ApplicationException("symbol unexpectedly removed");
                        }
                        if (info.Name != name)
                        {
                            throw new ApplicationException("unexpected symbol name");
                        }
                        newSymbols.Add(info);
                        waiters.Add(new Waiter());
                    }
                    resultDictionary.Add(info.Name, info);
                }
            }
            // Handlers are attached only after every symbol is added, so Data is checked after
            // attaching to release waiters whose response already arrived.
            for (int i = 0; i < newSymbols.Count; ++i)
            {
                newSymbols[i].OnUpdate += waiters[i].OnUpdate;
                if (newSymbols[i].Data != null)
                {
                    waiters[i].Event.Set();
                }
            }
            if (waiters.Count > 0)
            {
                var evts = waiters.Select(wt => wt.Event).ToArray();

                DateTime start = DateTime.Now;

                // WaitHandle.WaitAll accepts at most 64 handles, so the events are waited on in
                // batches. For example, 150 waiters give batches of 64, 64 and 22. Each batch gets
                // the full timeout, and the elapsed check stops further batches once the total
                // passes it.
                for (int i = 0; i < evts.Length; i += 64)
                {
                    int num = Math.Min(64, evts.Length - i);
                    var waitObjs = new WaitHandle[num];
                    Array.Copy(evts, i, waitObjs, 0, num);
                    WaitHandle.WaitAll(waitObjs, waitInMilliseconds);
                    if (i < evts.Length - 1)
                    {
                        // There are more symbols to wait on, 
                        // so check if you can wait for another batch of 64 
                        // and not do it if you have already expired the wait period
                        if (waitInMilliseconds >= 0 && (DateTime.Now - start).TotalMilliseconds > waitInMilliseconds)
                        {
                            break;
                        }
                    }
                }
            }
            // Unsubscribes before releasing each temporary reference; a symbol that other holders
            // still reference stays Live.
            for (int i = 0; i < newSymbols.Count; ++i)
            {
                newSymbols[i].OnUpdate -= waiters[i].OnUpdate;
                DeleteSymbol(newSymbols[i].Name);
                if (newSymbols[i].NumReferences == 0 &&
                    newSymbols[i].State == SymbolState.Live)
                {
                    newSymbols[i].State = SymbolState.Received;
                }
            }
            foreach (var wt in waiters)
            {
                wt.Dispose();
            }
            return resultDictionary;
        }

        /// <summary>
        /// False after Dispose as well as while the table is disconnected.
        /// </summary>
        public bool Connected => _lq != null && _lq.Connected;

        /// <summary>
        /// Clearing _lq turns Start, Stop and the property wrappers into no-ops that return
        /// defaults.
        /// </summary>
        public void Dispose()
        {
            if (_lq != null)
            {
                _lq.Dispose();
                _lq = null;
            }
        }
    }
}

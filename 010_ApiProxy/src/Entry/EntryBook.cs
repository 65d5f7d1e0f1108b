/*
 * Keeps a tag-keyed book of this process's own submitted orders and turns client entry, change and
 * cancel calls into requests on an OrderCache. The constructor wires the cache's live, dead and
 * order events, starts the cache, and waits briefly for the first connect and the first order
 * response. Those events set _connected and GotRequestData, which every action except CancelAll()
 * and GetAccounts checks before sending. Submit places a NEW record under the caller's tag, and
 * later order events replace or drop that record by status. After a reconnect with a non-empty
 * book, missed events are requested again from shortly before the last disconnect, and actions are
 * refused until that response arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ApiProxy.Rtd;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.Order;

namespace ApiProxy.Entry
{
    /// <summary>
    /// Maintains a book of MitaTia orders keyed by the custom order tag field;
    /// these keys are the static references for clients to use when specifying entry/change/cancel actions
    /// with the order book.
    /// </summary>
    /// <remarks>
    /// The underlying OrderCache is created with <see cref="OrderCache.OnlyRequestLiveOrPending"/> set to ensure
    /// that only "live" or "pending" orders are returned in the daily book.  Since account connectivity is not known
    /// at the time of creation, setting this flag is safe, and the OrderCache will alter its request to incorporate
    /// account connectivity information when it becomes available.
    /// </remarks>
    [        System.Runtime.InteropServices.ComVisible(false)]
    public class EntryBook : IDisposable, IEntryBook
    {
        /// <summary>
        /// Each counter rises only after the matching cache call returns without throwing; nothing
        /// here resets them.
        /// </summary>
        public int NumOrdersSent { get; private set; }
        public int NumChangesSent { get; private set; }
        public int NumCancelsSent { get; private set; }

        /// <summary>
        /// Static, so one lock guards readiness for every EntryBook in the process, though each
        /// instance keeps its own _gotMyRequestData.
        /// </summary>
        private static object GotRequestDataLockobj = new object();

        internal bool GotRequestData
        {
            get { lock (GotRequestDataLockobj) { return _gotMyRequestData; } }
            set { lock (GotRequestDataLockobj) { _gotMyRequestData = value;
                    if (value) { Log.Info("[EntryBook] Send order state is now READY"); }
                    else { Log.Info("[EntryBook] Send order state is now NOT READY"); } } }
        }

        private OrderCache _cache;
        /// <summary>
        /// Signalled by CacheOnOnLive; the constructor and GetAccounts wait on it, and as an
        /// AutoResetEvent each Set releases only one waiter.
        /// </summary>
        private AutoResetEvent _cacheLive;
        /// <summary>
        /// Signalled by the order response that makes the book ready; only the constructor waits on
        /// it.
        /// </summary>
        private AutoResetEvent _cacheOrder;

        private bool _connected;

        /// <summary>
        /// Counts every record in _book, including ones still NEW from Submit and COMPLETED ones
        /// kept by CacheOnOnOrder.
        /// </summary>
        public int NumLive { get { return _book.Count; } }

        private Timer _timer;

        // We want to see records initiated by us, returning from the server.
        // If found, we'll update the real book.
        // N.B. All OrderRecords here must be Requested (not subscribed to).
        private readonly ConcurrentDictionary<String, OrderRecord> _book = new ConcurrentDictionary<String, OrderRecord>();
        /// <summary>
        /// Every tag ever passed to Submit; entries are never removed, so a tag stays taken even
        /// after its order leaves _book.
        /// </summary>
        private readonly ConcurrentBag<String> _sent = new ConcurrentBag<string>();

        private bool _gotMyRequestData;
        /// <summary>
        /// Starts at construction time, so a catch-up request always has a lower bound even before
        /// any disconnect.
        /// </summary>
        private DateTime _LastDownTime; // Time since last down Order Cache

        public EntryBook()
        {
            _cacheLive = new AutoResetEvent(false);
            _cacheOrder = new AutoResetEvent(false);

            // The flags are set in the initializer, before Start, so they are in place before the
            // cache makes its first request.
            _cache = new OrderCache(ToolkitApp.TheApp) { OnlyRequestLiveOrPending = true, OnlyRequestSubmits = true };
            _cache.OnLive += CacheOnOnLive;
            _cache.OnDead += CacheOnOnDead;
            _cache.OnOrder += CacheOnOnOrder;
            _cache.Start();
            // First size report after one minute, then every ten minutes.
            _timer = new Timer(ReportBookSize, null, 60 * 1000, 10 * 60 * 1000);
            _LastDownTime = DateTime.Now;
            // Each wait gives up after one second, so construction completes even if the cache has
            // not connected or answered; IsReady stays false until it does.
            _cacheLive.WaitOne(1000);
            _cacheOrder.WaitOne(1000);
        }

        private void ReportBookSize(object unused)
        {
            // GetTotalMemory(true) forces a collection before measuring; both sizes are divided by
            // 1048576 to give megabytes, e.g. 52428800 bytes logs as 50mb.
            Log.Info("[Memory][EntryBook] (id={0}): CLR {2}mb, Excel {3}mb, book has {1} records", GetHashCode(), _book.Count,
              GC.GetTotalMemory(true) / 1048576L, System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 / 1048576L);
        }

        public bool Connected { get { return _connected; } }

        private string GetReserveShowsize(OrderRecord ord)
        {
            // Looks up field 23100 by id; a record without it logs as (absent) instead of failing
            // the trace line.
            var resshowsize = ord.GetField(FieldInformation.GetFieldInformation(23100, true));
            return resshowsize == null ? "(absent)" : resshowsize.ToString();
        }

        void CacheOnOnOrder(object sender, MitaTia.Api.Domain.DataEventArgs<OrderRecord>  dataEventArgs)
        {
            // Only a response arriving while the book is not ready flips it to ready and releases
            // the constructor's wait; unsolicited updates skip this block.
            if (dataEventArgs.Response && !GotRequestData)
            {
                Log.Info("[EntryBook] Send order: got book with {0} orders", dataEventArgs.Count);
                GotRequestData = true;
                _cacheOrder.Set();
            }
            foreach (var ord in dataEventArgs)
            {
                // Not the most efficient but how often are we going to update thousands of orders...
                if (ord.Type == "UserSubmitOrder" || ord.Type == "UserSubmitStagedOrder")
                {
                    if (string.IsNullOrEmpty(ord.OrderTag)) // response ack on actions we initiate
                    {
                        continue;
                    }
                    OrderRecord old;
                    // COMPLETED is kept alongside PENDING and LIVE, so a completed order stays
                    // findable by tag; any other status drops the tag from the book.
                    var isLivePendingOrder =  (ord.CurrentStatus == "PENDING" || ord.CurrentStatus == "LIVE" || ord.CurrentStatus == "COMPLETED");
                    // The old record is always removed first; the flag only drives logging and is
                    // true when the tag was present with a different status. E.g. tag A held as
                    // NEW and arriving as PENDING is removed, logged and added back as PENDING;
                    // arriving as CANCELLED it is removed and logged but not added back.
                    var wasLiveOrPending = _book.TryRemove(ord.OrderTag, out old) && ord.CurrentStatus != old.CurrentStatus;
                    if ((wasLiveOrPending || isLivePendingOrder) && Log.TraceEnabled)
                    {
                        Log.Trace("[EntryBook] {0}Id={1}, Tag={2}, BuyOrSell={3}, Volume={4}, DispName={5}, Status={6}, ReserveShowsize={7}", dataEventArgs.Response ? "(Response) " : "", ord.OrderId,
                                  ord.OrderTag, ord.Buyorsell, ord.Volume, ord.DispName, ord.CurrentStatus, GetReserveShowsize(ord)
                            );
                    }
                    if (isLivePendingOrder)
                    {
                        _book.TryAdd(ord.OrderTag, ord);
                    }
                }
                //else: if we get API messages of other types, skip over
            }
        }

        void CacheOnOnDead(object sender, EventArgs eventArgs)
        {
            Log.Info("[EntryBook] OrderCache disconnected");
            // Clearing readiness makes Submit, Change and Cancel throw until a fresh order
            // response arrives.
            _connected = false;
            GotRequestData = false;
            // Marks the start of the gap that CacheOnOnLive asks to refill.
            _LastDownTime = DateTime.Now;
        }

        void CacheOnOnLive(object sender, EventArgs eventArgs)
        {
            _connected = true;
            _cacheLive.Set();
            Log.Info("[EntryBook] OrderCache connected");
            // With no tracked orders there is nothing to refresh, so readiness waits on whatever
            // response the cache produces next.
            if (_book.IsEmpty)
            {
                Log.Info("[EntryBook] Book is empty");
            }
            else
            {
                Log.Info("[EntryBook] OrderCache re-connected");
                RequestPastOrderEventsSince(_LastDownTime);
            }
        }

        //Purpose of extra time back is to ensure an overlap between last order book and this request for the delta.
        //If spans are too disjoint, then the request could fail with a "[InvalidParameter] TQL is not valid.  There is/are 1 record." error.
        private void RequestPastOrderEventsSince(DateTime tSince)
        {
            Log.Info("[EntryBook]: Send Order: Refreshing events on live or pending orders we might have missed since " + tSince);
            if (_book.IsEmpty)
            {
                Log.Info("[EntryBook] Book is empty. Nothing to request for.");
                return;
            }
            // Orders are named by OriginalOrderId, not by their current OrderId.
            var sb = new List<string>();
            foreach (var order in _book)
            {
                sb.Add(order.Value.OriginalOrderId);
            }
            // The window opens one minute before tSince, e.g. a disconnect logged at 10:05:00 asks
            // for events from 10:04:00 on.
            var tql = MyApi.TqlForOrderIDs(sb.ToArray(), tSince.AddMinutes(-1));
            // Readiness is dropped before sending, so no action uses the book until CacheOnOnOrder
            // sees the response to this request.
            GotRequestData = false;
            _cache.SendRequest(tql);
        }

        public void Dispose()
        {
            // Fields are set to null after disposal, so a second Dispose does nothing.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            if (_cache != null)
            {
                _cache.Dispose();
                _cache = null;
            }
        }

        public void Submit(string tag, string bank, string branch, string customer, string deposit, string route, string symbol, int secType, string buyOrSell, int volume, double price, ushort baseCode, string expiration, string fields, bool isStagedOrder = false)
        {
            // Checks run in this order: connection, readiness, non-blank tag, unused tag, then the
            // buy/sell and expiration names.
            if (!_connected)
            {
                throw new Exception("Not Connected");
            }
            if (!GotRequestData)
            {
                throw new Exception("Awaiting Request Data");
            }
            if (string.IsNullOrWhiteSpace(tag))
            {
                throw new Exception("Tag is empty");
            }
                // A tag counts as used if it is in the book or was ever submitted, so each tag can
                // be used only once by this instance.
                if (_book.ContainsKey(tag) || _sent.Contains(tag))
                {
                    throw new Exception("Tag " + tag + "already in use");
                }
                // The tag is reserved before the enum parses below, so it stays unusable even if a
                // later step throws.
                _sent.Add(tag); //it's ok if we double add to queue
                OrderBuilder.BuySell bs;
                // Enum names match case-insensitively, e.g. "buy" and "BUY" both parse; an unknown
                // name throws.
                if (!Enum.TryParse(buyOrSell, true, out bs))
                {
                    throw new Exception("Unknown Buy/Sell value " + buyOrSell);
                }
                OrderBuilder.Expiration expiry;
                if (!Enum.TryParse(expiration, true, out expiry))
                {
                    throw new Exception("Unknown Expiration value" + expiration);
                }
            var bld = new OrderBuilder(_cache);
                bld.SetAccount(bank, branch, customer, deposit);
                bld.SetBuySell(bs);
                bld.SetExpiration(expiry);
                if (isStagedOrder)
                {
                    bld.SetStagedOrder();
                }
                // A price of exactly 0 means a market order; any other price is a limit, and a
                // base code of 0 is replaced by Mills.
                if (price == 0)
                {
                    bld.SetPriceMarket();
                }
                else
                {
                    if (baseCode != 0)
                    {
                        bld.SetPriceLimit(new Price(price, new Basecode(baseCode)));
                    }
                    else
                    {
                        bld.SetPriceLimit(new Price(price, Basecode.Mills));
                    }
                }
                bld.SetRoute(route);
                bld.SetSymbol(symbol, (OrderBuilder.SecurityType)secType);
                bld.SetVolume(volume);
                foreach (var field in ExtraField.ParseExtraFields(fields))
                {
                    bld.Set(field);
                }
                bld.Set("ORDER_TAG", FieldType.StringScalar, tag); //must be exact capitalization!
                var rec = new OrderRecord(bld.Row);
                // The local record is stored as NEW before sending, so LookupId, Change and Cancel
                // can find the tag at once. It serves until a server record with this tag replaces
                // it.
                rec.CurrentStatus = "NEW";
                _book[tag] = rec;
                _cache.SubmitOrder(bld);
            // Counted only when SubmitOrder returns; if SubmitOrder throws, the NEW record stays
            // in the book.
            NumOrdersSent++;
            }

        public void CancelAll(string bank, string branch, string customer, string deposit, string symbol, string buyOrSell)
        {
            if (!_connected)
            {
                throw new Exception ("Not Connected");
            }
            if (!GotRequestData)
            {
                throw new Exception("Awaiting Request Data");
            }
            // All four account parts must be non-empty; symbol and buyOrSell go to
            // CancelAllBuilder unchecked.
            if (string.IsNullOrEmpty(bank) || string.IsNullOrEmpty(branch) ||
                string.IsNullOrEmpty(customer) || string.IsNullOrEmpty(deposit))
            {
                throw new Exception("Invalid BBCD");
            }
            var req = new CancelAllBuilder(bank, branch, customer, deposit, symbol, buyOrSell);
            _cache.SubmitCancel(req);
            NumCancelsSent++;
        }

        public void RequestPastOrderEvents (int nSecondsBack)
        {
            if (!_connected)
            {
                throw new Exception ("RequestPastOrderEvents Failed:Not Connected");
            }
            try {
                // nSecondsBack counts into the past, e.g. 300 asks from five minutes ago, and one
                // more minute is subtracted inside.
                RequestPastOrderEventsSince(DateTime.Now.AddSeconds (nSecondsBack * -1));
            } catch (Exception e) {
                // Only the message of the inner exception is kept.
                throw new Exception ("RequestPastOrderEvents Failed:" + e.Message);
            }
        }

        public bool IsReady()
        {
            return _connected && GotRequestData;
        }

        public string LookupId(string tag)
        {
            OrderRecord rec;
            if (_book.TryGetValue(tag, out rec))
            {
                // An unknown tag and a tag whose record has no order id both give empty text.
                return (rec.OrderId != null) ? rec.OrderId : "";
            }
            else
            {
                return "";
            }
        }

        public void Change(string tag, string id, string fields)
        {
            if (!_connected)
            {
                throw new Exception("Not Connected");
            }
            if (!GotRequestData)
            {
                throw new Exception("Awaiting Request Data");
            }
            OrderRecord old;
            if (!_book.TryGetValue(tag, out old))
            {
                throw new Exception("Unable to find order " + tag + " in book to change");
            }
            // The record passed on may be a copy carrying the caller's id; the book entry itself
            // is left unchanged.
            old = FixupId("EntryBook.Change", tag, old, id);
            var bld = new ChangeBuilder(_cache, old);
            foreach (var field in ExtraField.ParseExtraFields(fields))
            {
                bld.Set(field);
            }
            _cache.SubmitChange(bld);
            NumChangesSent++;
        }

        /// <summary>
        /// Resolves which order id an action uses. If the caller id is empty, the record's own id
        /// is used, or the call throws if the record has none. Otherwise the caller id wins: e.g. a
        /// record with X1 and a caller id of X2 yields a copy with X2, while equal ids return the
        /// record as is.
        /// </summary>
        private OrderRecord FixupId (string method, string tag, OrderRecord rec, string id)
        {
            if (String.IsNullOrEmpty (id)) {
                if (String.IsNullOrEmpty (rec.OrderId)) {
                    Log.Warn ("[EntryBook] {0}: tag={1}, no order id received and no caller ID specified", method, tag);
                    throw new Exception("No order id received yet for tag" + tag);
                } else {
                    Log.Info ("[EntryBook] {0}: tag={1}, id={2}, no caller ID specified", method, tag, rec.OrderId);
                    return rec;
                }
            }
            if (String.IsNullOrEmpty (rec.OrderId)) {
                Log.Warn ("[EntryBook] {0}: tag={1}, no order id received so using caller-specified id {2}", method, tag, id);
                return AddId (rec, id);
            }
            if (rec.OrderId == id) {
                Log.Info ("[EntryBook] {0}: tag={1}, id={2}, caller id matches", method, tag, rec.OrderId);
                return rec;
            }
            Log.Warn ("[EntryBook] {0}: tag={1}, id={2} but using caller-specified id {3}", method, tag, rec.OrderId, id);
            return AddId (rec, id);
        }

        private OrderRecord AddId (OrderRecord rec, string id)
        {
            // Builds a new OrderRecord from rec.ToRow() and sets both ids on it, so the record in
            // _book keeps its own ids.
            var newRec = new OrderRecord(rec.ToRow());
            newRec.OrderId = newRec.OriginalOrderId = id;
            return newRec;
        }

        public void Cancel(string tag, string id)
        {
            if (!_connected)
            {
                throw new Exception("Not Connected");
            }
            if (!GotRequestData)
            {
                throw new Exception("Awaiting Request Data");
            }
            OrderRecord rec;
            if (!_book.TryGetValue(tag, out rec))
            {
                throw new Exception("Unable to find order " + tag + " in book to cancel");
            }
            rec = FixupId ("EntryBook.Cancel", tag, rec, id);

            var bld = new CancelBuilder(rec);
            _cache.SubmitCancel(bld);
            NumCancelsSent++;
        }
       
        public void CancelAll()
        {
            // Works on a snapshot of the book, so concurrent updates during the loop neither break
            // it nor extend it. Every record in the snapshot is cancelled, whatever its status,
            // and without the connection or readiness checks the other actions make.
            var copy_book = _book.Values.ToList();
            foreach (var rec in copy_book)
            {
                var bld = new CancelBuilder(rec);
                _cache.SubmitCancel(bld);
                NumCancelsSent++;
            }
        }
        public List<string> GetAccounts()
        {
            if (!_connected)
            {
                // Waits only when not connected, and then for up to ten seconds for the next live
                // signal; an already connected book returns the accounts at once.
                if (!_cacheLive.WaitOne(10000))
                {
                    throw new Exception("Could not get account information in given time.");
                }
            }
            return _cache.GetAllAccounts();
        }

    }
}

/*
 * Copies orders, balances and positions from three live tables into a shared DataCache and
 * publishes status text for the RTD side. Init reads the limiting and timestamp settings,
 * subscribes the deposit, position and order tables, then starts a 250 ms timer that runs
 * UpdateOrderState. Order rows arrive through OnRawOrder, balances through OnBalance and positions
 * through OnPosition, and each writes keyed records into the cache's order, balance or position
 * book. A refresh of missed order events starts either through RequestPastOrderEvents or by
 * setting SetRefreshRequestSeconds, which the timer picks up. The static OrderRefreshing flag
 * allows one refresh at a time and is cleared when a request-data batch has been processed, when
 * there is nothing to query, or on failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Deposit;
using MitaTia.Api.Domain.Position;

namespace ApiProxy.Rtd
{


    /// <summary>
    /// Feeds orders, balances and positions from the MitaTia tables into the shared DataCache and
    /// reports connection and processing state through static properties read by the RTD side.
    /// </summary>
    class MyApi
    {
        /// <summary>
        /// Zero means no pending trigger; a positive value is a number of seconds to look back,
        /// which UpdateOrderState copies and then resets to zero.
        /// </summary>
        private static int _RefreshRequestSeconds = 0; // repository for SetRefreshRequestSeconds request, see also UpdateOrderState function for usage
        private static object RefreshRequestSecondsLock = new object(); //concurrent locking object

        /// <summary>
        /// Starts at construction time and is restamped by the order table's OnDead handler; OnLive
        /// asks for events from one minute before it.
        /// </summary>
        private DateTime _LastDownTime{get; set;} = DateTime.Now;

        /// <summary>
        /// Both flags are only read when Init builds the order query, so they must be set before
        /// Init to have any effect.
        /// </summary>
        public static bool OnlyRequestSubmits { private get; set; }
        public static bool OnlyRequestLiveOrPending { private get; set; }


        /// <summary>
        /// Zero always clears the trigger, a positive value is dropped while OrderRefreshing is
        /// true, and any other value is stored. UpdateOrderState acts only on values above zero.
        /// Example: setting 300 while idle stores 300, and the next tick asks for order events from
        /// five minutes back.
        /// </summary>
        public static int SetRefreshRequestSeconds

        {
            private get { lock (RefreshRequestSecondsLock) { return _RefreshRequestSeconds; } }
            set
            {
                lock (RefreshRequestSecondsLock)
                { 
                    if (value == 0)
                    { // always allow overriding   likely a request to "clear" out the request
                        _RefreshRequestSeconds = value;
                        return;
                    }
                    if (value > 0 && OrderRefreshing)
                    { // not going to allow setting of more than one request at a time that it is already in progress
                        Log.Info("OrderRtd: Ignoring refresh request for " + value.ToString() + " thre is one already in play.");
                        return;
                    }
                    if (value > 0 && !OrderRefreshing)
                    {
                        Log.Info("OrderRtd: Setting refresh request trigger for "  + value.ToString() + "...");
                    }
                    // Reached for a positive value while idle and for a negative value, which the
                    // timer then never acts on.
                    _RefreshRequestSeconds = value;
                }
            }
        }

        /// <summary>
        /// Keyed by "account id,display name"; each aggregate accumulates every position record for
        /// that pair across calls to OnPosition and is only used there.
        /// </summary>
        private readonly Dictionary<string, AggregatePosition> _aggs = new Dictionary<string, AggregatePosition>();
        /// <summary>
        /// Field descriptors are built once and reused for every synthetic position and balance
        /// row; some are looked up by number, the rest by name.
        /// </summary>
        private static readonly FieldInformation _fiAccount = FieldInformation.GetFieldInformation(10, true);
        
        private static readonly FieldInformation _fiPosAvgPrc = FieldInformation.GetFieldInformation(8107, true);
        private static readonly FieldInformation _fiPosPos    = FieldInformation.GetFieldInformation(20797, true);
        private static readonly FieldInformation _fiPosSymbol = FieldInformation.GetFieldInformation(1003, true);
        private static readonly FieldInformation _fiPosUpdTime    = FieldInformation.GetFieldInformation(5, true);

        private static readonly FieldInformation _fiPosBoughtQty = FieldInformation.GetFieldInformation("BOUGHT_QTY", true);
        private static readonly FieldInformation _fiPosBoughtAvgPrc = FieldInformation.GetFieldInformation("BOUGHT_AVG_PRC", true);
        private static readonly FieldInformation _fiPosSoldQty = FieldInformation.GetFieldInformation("SOLD_QTY", true);
        private static readonly FieldInformation _fiPosSoldAvgPrc = FieldInformation.GetFieldInformation("SOLD_AVG_PRC", true);
        private static readonly FieldInformation _fiPosSoldShortQty = FieldInformation.GetFieldInformation("SOLD_SHORT_QTY", true);
        private static readonly FieldInformation _fiPosSoldShortAvgPrc = FieldInformation.GetFieldInformation("SOLD_SHORT_AVG_PRC", true);

        private static readonly FieldInformation _fiPosPosLong = FieldInformation.GetFieldInformation(23140, true);
        private static readonly FieldInformation _fiPosPosShort = FieldInformation.GetFieldInformation(23141, true);
        private static readonly FieldInformation _fiPosAvgPrcLong = FieldInformation.GetFieldInformation(23144, true);
        private static readonly FieldInformation _fiPosAvgPrcShort = FieldInformation.GetFieldInformation(23145, true);

        /// <summary>
        /// Read under _ActiveOrderEntryLock by the ActiveOrderEntry and OrderReadyStatus
        /// properties; UpdateOrderState recomputes the status text on each tick.
        /// </summary>
        private static OrderEntry _ActiveOrderEntry;
        private static string _orderReadyStatus = "Unattached";
        private static object _ActiveOrderEntryLock = new object(); //concurrent locking object

        private DataCache _cache;
        private MyOrderTable _orders;
        private DepositTable _balances;
        private PositionTable _positions;
        /// <summary>
        /// Each flag only limits the "first update" log line to one per table.
        /// </summary>
        private bool _orderUpdated, _balanceUpdated, _posUpdated;
        private Timer _timer;
        /// <summary>
        /// _orderReq marks when the order query was sent and _orderStart when its first
        /// request-data batch arrived; both are cleared on disconnect, and UpdateOrderState reports
        /// Waiting or Processing seconds from them.
        /// </summary>
        private DateTime? _orderStart, _orderReq;
        /// <summary>
        /// Becomes true after a request-data batch and switches UpdateOrderState to Queued or OK;
        /// the disconnect handler sets it back to false.
        /// </summary>
        private bool _orderDone;
        /// <summary>
        /// Set once the balance and position snapshots are cached: OnLive2 follows them.
        /// </summary>
        private bool _balancesLoaded, _positionsLoaded;

        /// <summary>
        /// True only once both snapshots are cached and an order batch has completed; an
        /// order-table disconnect makes it false until the next batch.
        /// </summary>
        public bool Loaded { get { return _balancesLoaded && _positionsLoaded && _orderDone; } }

        private static bool _orderRefresh = false; // static declaration for code driven order refresh
        private static object _orderRefreshingLock = new object(); //concurrent locking object


        /// <summary>
        /// Set from the RtApiStatusTimeStamp setting in Init; when true, an OK status gets the
        /// current time appended.
        /// </summary>
        private static bool _blnRtApiStatusTimeStamp = false;

        public MyApi()
        {
           
        }

        /// <summary>
        /// Returns the text computed by UpdateOrderState; only the value OK gets the optional
        /// suffix, so it reads as OK followed by a space and the local time.
        /// </summary>
        public static string OrderReadyStatus
        {
            get { lock (_ActiveOrderEntryLock) {
                    if ("OK" == _orderReadyStatus) { return _orderReadyStatus + GetTimeStampString(); }
                    return _orderReadyStatus;
                }
            }
        }

        /// <summary>
        /// Setting null logs the unattached case; UpdateOrderState then maps the entry to
        /// Unattached, or to OK or Disconnected by its IsReady flag.
        /// </summary>
        public static OrderEntry ActiveOrderEntry 
        { 
            get { lock(_ActiveOrderEntryLock) { return _ActiveOrderEntry; } }
            set
            {
                lock (_ActiveOrderEntryLock)
                { 
                    _ActiveOrderEntry = value;
                    if (_ActiveOrderEntry != null)
                    {
                        Log.Info("MyOrderTable.ActiveOrderEntry new orderEntry object attached IsReady State =" + _ActiveOrderEntry.IsReady.ToString());
                        return;
                    }
                    Log.Info("MyOrderTable.ActiveOrderEntry new orderEntry is unattached");
                }
            }
        }

        /// <summary>
        /// Set/Get code driven request or control of order refresh
        /// </summary>
        private static bool OrderRefreshing
        {
            get
            {
                lock (_orderRefreshingLock)
                {
                    return _orderRefresh;
                }
            }
            set
            {
                lock (_orderRefreshingLock)
                {
                    _orderRefresh = value;
                }
            }
        }


        private static string _orderState = "Initializing";
        
        /// <summary>
        /// The setter logs only real changes, so a steady state is not written to the log every 250
        /// ms.
        /// </summary>
        public static string OrderState
        {
            get
            {
                if ("OK" == _orderState) { return _orderState + GetTimeStampString(); }
                return _orderState; 
            }
            private set
            {
                if (_orderState != value)
                    Log.Info("OrderRtd: RTD State is now {0}", value);
                _orderState = value;
            }
        }

        //these are a first attempted to "cache up" the requests in blocks before passing with a wait period
        // to help in a situation where the were so many requests being made they choked the "internals" of the RT's UpdateController
        // or whatever it was that failed
        private int _nRequestBlockWorkSize; // -1 in config file or not present turns off constraining the requests
        private int _nRequestBlockWaitMilliseconds; //ditto
        /// <summary>
        /// Limiting is on only when both settings differ from -1; a single -1 turns it off.
        /// Example: size 500 and wait 200 mean a 200 ms pause after every 500th order row.
        /// </summary>
        private bool UsingBlockSizeLimiting
        {
            get
            {
                return (_nRequestBlockWorkSize != -1 && _nRequestBlockWaitMilliseconds != -1);
            }
        }


        /// <summary>
        /// Must run once before any table event arrives, since the handlers use _cache and the
        /// tables created here.
        /// </summary>
        public void Init(DataCache cache)
        {
            var cfg = new ConfigSection("ApiProxy");

            // Any value starting with Y or y enables the suffix; the default N leaves it off.
            _blnRtApiStatusTimeStamp = cfg.GetValue("RtApiStatusTimeStamp", "N").ToUpper().StartsWith("Y");
            Log.Info("RtApiStatusTimeStamp={0}", _blnRtApiStatusTimeStamp);

            // these are a first attempt to a variable block size/wait  so the events don't "overload" the downstream pipelines trying to
            // native handle this.
            // currently defaulted off, if need both must be fully specified in the config file
            if (!int.TryParse(cfg.GetValue("RequestBlockWorkSize", "-1"), out _nRequestBlockWorkSize))
                _nRequestBlockWorkSize = -1;
            // An unparsable wait falls back to -1 just as the size does, which disables limiting.
            if (!int.TryParse(cfg.GetValue("RequestBlockWaitMilliseconds", "-1"), out _nRequestBlockWaitMilliseconds))
                _nRequestBlockWaitMilliseconds = -1;

            if (UsingBlockSizeLimiting)
                Log.Info("Using block size limiting. ResquestBlockWorkSize set to:" + _nRequestBlockWorkSize.ToString() + " RequestBlockWaitMilliseconds set to:" + _nRequestBlockWaitMilliseconds.ToString());
            else
                Log.Info("Not using block size limiting");

            // Takes a reference on the shared API context before any table is created.
            ApiContext.AddRef();
            _cache = cache;

            // The balance and position tables turn queued async threading off; the order table
            // below turns it on, and its QueueSize feeds the Queued state.
            _balances = new DepositTable(ToolkitApp.TheApp, null);
            _balances.UseQueuedAsyncThreading = false;
            _balances.OnLive += (sender, args) => Log.Info("OrderRtd: DepositTable connected.");
            _balances.OnDead += (sender, args) => Log.Warn("OrderRtd: DepositTable disconnected.");
            // OnLive2 marks this snapshot as cached, which Loaded checks.
            _balances.OnLive2 += (sender, args) => _balancesLoaded = true;
            _balances.OnDeposit += OnBalance;
            _balances.WantData(_balances.TqlForDeposits(), true, true);
            _balances.Start();

            _positions = new PositionTable(ToolkitApp.TheApp, null);
            _positions.UseQueuedAsyncThreading = false;
            _positions.OnLive += (sender, args) => Log.Info("OrderRtd: PositionTable connected.");
            _positions.OnDead += (sender, args) => Log.Warn("OrderRtd: PositionTable disconnected.");
            _positions.OnLive2 += (sender, args) => _positionsLoaded = true;
            _positions.OnPosition += OnPosition;
            _positions.WantData(_positions.TqlForPositions(), true, true);
            _positions.Start();

            _orders = new MyOrderTable(ToolkitApp.TheApp, null);
            _orders.UseQueuedAsyncThreading = true;
            _orders.OnRawData += OnRawOrder;
            _orders.OnLive += OnLive;
            // Resets the progress markers so Loaded becomes false, and stamps _LastDownTime for
            // the catch-up query OnLive issues on reconnect.
            _orders.OnDead += (x, y) =>
            {
                _orderDone = false;
                _orderStart = null;
                _orderReq = null;
                Log.Warn("OrderRtd: OrderTable disconnected.");
                _LastDownTime = DateTime.Now; //used when resetting conditions of TQL to test for missed order events when the table reconnects
            };


            // Sent before Start, with _orderReq stamped right after so the Waiting counter counts
            // from the request.
            _orders.WantData(_orders.TqlForOrders(OnlyRequestSubmits, OnlyRequestLiveOrPending), true, true);
            _orderReq = DateTime.Now;

            Log.Info("OrderRtd: OrderTable connecting...");
            _orders.Start();
            // First fires after 250 ms and then every 250 ms on a thread-pool thread, so
            // UpdateOrderState runs alongside the table events.
            _timer = new Timer(UpdateOrderState, null, 250, 250);
        }

        /// <summary>
        ///  For GUI client.
        ///  This event notifies only when OrderBook's state change from
        ///  subscriptionOpen -> subscriptionClose -> subscriptionOpen
        /// </summary>

        private void OnLive(object sender, EventArgs eventArgs)
        {
            // "safety net" in the case a connection is stopped and started or just stopping and starting a live data server
            // the otherwisestatic TQL ORDER request only loads or captures orders and updates as they change - hearing a LIVE like request later
            // made it appear as tho the references stopped/broke

            Log.Info("OrderRtd: OrderTable connected.");

            // An empty book has no IDs to ask about, so the catch-up query is skipped.
            if (_cache.NewOrderBook.NumRecords < 1)
            {
                return; // nothing to worry about, we had no orders
            }

            Log.Info("OrderRtd: Refreshing events on live or pending orders we might have missed since " + _LastDownTime.ToString());
            // Looks back to one minute before the last disconnect; for example, a drop at 10:05:30
            // asks for events stamped from 10:04:30 on.
            _orders.WantData(TqlForOrderIDs(_cache.NewOrderBook.GetRecordActiveIDs(), _LastDownTime.AddMinutes(-1.0D)), true, false);
        }

        /// <summary>
        /// Builds a query for all ORDERS fields of the given IDs, each quoted and comma-separated,
        /// limited to timestamps at or after tSince. Example: ids A and B give
        /// ORDERS;*;20685={'A','B'},20414&gt;= followed by tSince quoted in yyyyMMddHHmmss form. An
        /// empty array gives empty braces.
        /// </summary>
        public static string TqlForOrderIDs(string[] ids, DateTime tSince)
        { 
            StringBuilder sb = new StringBuilder("ORDERS;*;20685={");

            for (int i = 0; i < ids.Length; i++)
            {
                // A comma is added only between items, so the last ID has none.
                sb.Append("'" + ids[i] + "'" + (i < ids.Length - 1 ? "," : ""));
            }
            sb.Append("},20414>='" + tSince.ToString("yyyyMMddHHmmss") + "'"); //TIMESTAMP= 20414

            return sb.ToString();
        }

        /// <summary>
        /// Empty when the setting is off, else a space and the local time in the current culture's
        /// default format.
        /// </summary>
        private static string GetTimeStampString()
        {
            return _blnRtApiStatusTimeStamp ? " " + DateTime.Now.ToString() : "";
        }

        /// <summary>
        /// Turns a seconds count into an absolute start; e.g. 300 at 10:00:00 becomes 09:55:00.
        /// </summary>
        public bool RequestPastOrderEventsSince(int nSecondsBack)
        {

            DateTime tSince = DateTime.Now.AddSeconds(nSecondsBack * -1);
            return RequestPastOrderEvents(tSince);
        }

        /// <summary>
        /// Returns false when a refresh is already running or the query throws, and true both when
        /// nothing needs asking and when the query was sent. After a send, OrderRefreshing stays
        /// true until OnRawOrder finishes the next request-data batch, which blocks further
        /// refreshes until then.
        /// </summary>
        public bool RequestPastOrderEvents(DateTime tSince)
        {


            // this should be configured to run in the context of a background thread
            if (OrderRefreshing)
            {
                Log.Info("OrderRtd.RequestPastOrderEvents: Error:Already in the middle of another refresh operation");
                return false;
            }

            OrderRefreshing = true; //allow aborting in the middle of handling the data

            try
            {
                Log.Info("OrderRtd: Refreshing events on live or pending orders we might have missed since " + tSince.ToString());
                // No active IDs means no query, so the flag is cleared here, since no reply will
                // come to clear it.
                if (_cache.NewOrderBook.GetRecordActiveIDs().Length < 1)
                {
                    Log.Info("OrderRtd.RequestPastOrderEvents: No orders we care about at this time");
                    OrderRefreshing = false;
                    return true;
                }

                _orders.WantData(TqlForOrderIDs(_cache.NewOrderBook.GetRecordActiveIDs(), tSince), true, false);
            }

            catch (Exception e)
            {
                Log.Info("OrderRtd.RequestPastOrderEvents: Error:" + e.Message);
                // Cleared on failure so later refreshes are not blocked.
                OrderRefreshing = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks one state text per tick in priority order: Stopped, Disconnected, a pending
        /// refresh trigger, Refreshing..., Queued or OK once orders are done, then Waiting or
        /// Processing seconds. Example: a query sent 12 seconds ago with no batch yet shows
        /// Waiting: 12.
        /// </summary>
        private void UpdateOrderState(object unused)
        {
            // this event loop is started by Init and its associated timer.
            // No connection, disconnect and continue eventloop waiting for reconnection
            // Connection then check
            try
            {
                if (!RunState.IsStarted())
                {
                    OrderState = "Stopped";
                }
                else if (!_orders.Connected)
                {
                    OrderState = "Disconnected";
                }
                else
                {
                    // A pending trigger is consumed: the value is copied, the stored value reset
                    // to zero and the refresh started; the early return skips the ready-status
                    // update for this tick.
                    if (SetRefreshRequestSeconds > 0)
                    {
                        // the in the middle of a refresh operation there shouldn't be a request for another
                        if (OrderRefreshing)
                        {
                            OrderState = "Refreshing...";
                            return;
                        }

                        int nRequestedSearchTargetSeconds = SetRefreshRequestSeconds;
                        SetRefreshRequestSeconds = 0; // and get loaded new requests

                        Log.Info("OrderRtd: Handling new Refresh request trigger for " + nRequestedSearchTargetSeconds.ToString() + " seconds...");
                        // The boolean result is not used; a refused or failed refresh only shows
                        // in the log.
                        RequestPastOrderEventsSince(nRequestedSearchTargetSeconds);
                        return;
                    }
                    else if (OrderRefreshing)
                    {
                        OrderState = "Refreshing...";
                    }
                    else if (_orderDone)
                    {
                        // Example: 40 rows still queued on the order table show Queued: 40, and an
                        // empty queue shows OK.
                        var pending = _orders.QueueSize;
                        OrderState = pending > 0 ? string.Format("Queued: {0}", pending) : "OK";
                    }
                    else if (!_orderStart.HasValue)
                    {
                        OrderState = string.Format("Waiting: {0}", (int)(DateTime.Now - _orderReq.Value).TotalSeconds);
                    }
                    else
                    {
                        OrderState = string.Format("Processing: {0}", (int)(DateTime.Now - _orderStart.Value).TotalSeconds);
                    }
                }

                // Recomputed on every tick that does not consume a trigger; IsReady true maps to
                // OK and false to Disconnected.
                if (ActiveOrderEntry == null)
                    _orderReadyStatus = "Unattached";
                else
                    _orderReadyStatus = ActiveOrderEntry.IsReady ? "OK" : "Disconnected";
            }
            catch (Exception e)
            {
                // Any exception becomes the visible state text instead of escaping the timer
                // callback.
                OrderState = e.Message;
            }


        }

        /// <summary>
        /// Handles both request batches (the first load and refreshes) and live updates. Only rows
        /// whose TYPE is one of three submit or trade values are stored, keyed by ORDER_ID. Only
        /// request batches toggle initial-fill mode, set _orderDone and end a refresh.
        /// </summary>
        private void OnRawOrder(object sender, MyOrderTable.RawDataEventArgs rawDataEventArgs)
        {
            var t0 = DateTime.Now; //start timestamp for this section

            IDataBlock data = rawDataEventArgs.Data.GetDataAsBlock();

            if (rawDataEventArgs.IsRequestData)
            {
                Log.Info("OrderRtd: got {0} order records", data.Count);
                // Only the first batch sets the Processing start; later refresh batches keep the
                // earlier time.
                if (!_orderStart.HasValue)
                    _orderStart = DateTime.Now;
            }
            else if (!_orderUpdated)
            {
                Log.Info("OrderRtd: got first order update");
                _orderUpdated = true;
            }

            // Initial-fill mode covers the whole batch and is switched off after the loop.
            if (rawDataEventArgs.IsRequestData)
                _cache.NewOrderBook.SetInitialFill(true);

            if (UsingBlockSizeLimiting) Log.Info("Will use block size limiting");
            int n = 0;
            int nAdded = 0;
            foreach (IRow row in data)
            {
                n++;
                if (UsingBlockSizeLimiting)
                {
                    // Sleeps on the calling thread after every block of rows, so a large batch is
                    // delayed by the wait times the number of full blocks.
                    if (n % (_nRequestBlockWorkSize) == 0)
                    {
                        Log.Info("OrderRtd: (Processed {0} order records, waiting {1} msecs before continuing)", n, _nRequestBlockWaitMilliseconds);
                        Thread.Sleep(_nRequestBlockWaitMilliseconds);
                    }
                }

                var type = row["TYPE"];
                // Rows without a string TYPE are counted in n but not added.
                if (type != null && type.Type == FieldType.StringScalar)
                {
                    if (type.StringValue == "UserSubmitOrder" || type.StringValue == "ExchangeTradeOrder" || type.StringValue == "UserSubmitStagedOrder")
                    {
                        // Keyed by ORDER_ID, so a later event for the same order reaches AddItem
                        // under the same key.
                        _cache.NewOrderBook.AddItem(new DataCacheRecord(row["ORDER_ID"].StringValue, row));
                        nAdded++;
                    }
                }
            }

            if (rawDataEventArgs.IsRequestData)
            {
                Log.Info("OrderRtd: (processed {0} order records added {2} order records in {1:0.00} sec)",
                        n, (DateTime.Now - t0).TotalSeconds, nAdded); //Added here, order records_added

                _cache.NewOrderBook.SetInitialFill(false);
                _orderDone = true;

                //we just completed a held on explicitly any operator request, turn it off
                if (OrderRefreshing) { OrderRefreshing = false; Log.Info("OrderRtd: Finished refreshing events."); }

            }
        }

        /// <summary>
        /// For each position record: folds it into its aggregate, writes a row to the position
        /// book, then rescans the whole book to rebuild an All total for that symbol across the
        /// neutral accounts.
        /// </summary>
        private void OnPosition(object sender, DataEventArgs<PositionRecord> dataEventArgs)
        {
            if (dataEventArgs.Response)
                Log.Info("OrderRtd: got {0} position records", dataEventArgs.Count);
            else if (!_posUpdated)
            {
                Log.Info("OrderRtd: got first position update");
                _posUpdated = true;
            }

            foreach (var p in dataEventArgs)
            {
                AggregatePosition agg;
                var key = $"{p.TboAccountId},{p.DispName}";
                if (!_aggs.TryGetValue(key, out agg))
                {
                    agg = new AggregatePosition(p.Bank, p.Branch, p.Customer, p.Deposit, p.DispName);
                    _aggs[key] = agg;
                }
                // SetPos updates the aggregate before its totals are read into the row below.
                agg.SetPos(p);
                var account = $"{p.Bank},{p.Branch},{p.Customer},{p.Deposit}";
                // Sold quantity is stored negated, unlike the other quantities.
                Row row = new Row(new List<Field>
                {
                    new Field(_fiAccount, FieldType.StringScalar, account),
                    new Field(_fiPosAvgPrc, FieldType.DoubleScalar, agg.TotalAvgPrc),
                    new Field(_fiPosPos, FieldType.DoubleScalar, agg.TotalPos),
                    new Field(_fiPosSymbol, FieldType.StringScalar, p.DispName),
                    new Field(_fiPosUpdTime, FieldType.TimeScalar, DateTime.Now.TimeOfDay),
                    new Field(_fiPosBoughtAvgPrc, FieldType.DoubleScalar, agg.BoughtAvgPrc),
                    new Field(_fiPosBoughtQty, FieldType.DoubleScalar, agg.BoughtQty),
                    new Field(_fiPosSoldAvgPrc, FieldType.DoubleScalar, agg.SoldAvgPrc),
                    new Field(_fiPosSoldQty, FieldType.DoubleScalar, -agg.SoldQty),
                    new Field(_fiPosSoldShortQty, FieldType.DoubleScalar, agg.SoldShortQty),
                    new Field(_fiPosSoldShortAvgPrc, FieldType.DoubleScalar, agg.SoldShortAvgPrc),
                    new Field(_fiPosPosLong, FieldType.DoubleScalar, agg.LongPos),
                    new Field(_fiPosPosShort, FieldType.DoubleScalar, agg.ShortPos),
                    new Field(_fiPosAvgPrcLong, FieldType.DoubleScalar, agg.LongAvgPrc),
                    new Field(_fiPosAvgPrcShort, FieldType.DoubleScalar, agg.ShortAvgPrc),
                }.ToArray());

                // The key is "bank,branch,customer,deposit-symbol", which the neutral-account
                // prefix test below relies on.
                DataCacheRecord record = new DataCacheRecord(account + "-" + p.DispName, row);
                _cache.NewPositionBook.AddItem(record);

                // aggregate total position by symbol

                ConcurrentDictionary<string, DataCacheRecord> records = _cache.NewPositionBook.GetRecords();
                // Totals are reset for each incoming record and rebuilt from the whole book.
                double TotalPosition = 0;
                double TotalCost = 0;
                double TotalAvgPrice = 0; 

                // Neutral accounts come from the shared settings instance; an empty entry never
                // matches.
                List<String> accounts = MitaTia.Api.Settings.Settings.Instance.neutral_accounts;

                foreach (KeyValuePair<String, DataCacheRecord> kvp in records)
                {
                    // check for to add to the total
                    bool found = false;
                    // Skips the All entries so the totals never include themselves.
                    if (kvp.Key.Substring(0, 3) == "All") continue;

                    foreach (var account_tmp in accounts)
                    {
                        // Neutral accounts are set with ';' separators; they become ',' to match
                        // the cache key text, and the key must start with the account followed by '-'.
                        var account1 = account_tmp.Replace(';', ',');
                        
                        // Example: the setting 1;2;3;4 becomes 1,2,3,4 and matches the key
                        // 1,2,3,4-XYZ but not 1,2,3,45-XYZ, which is why the dash is part of the
                        // test.
                        if ((account1 != "") && (kvp.Key.StartsWith(account1 + "-", StringComparison.Ordinal) == true))
                        {
                            found = true;
                        }
                    }
                    // Only entries with the same display name as the current record are summed;
                    // the name is read from the cached record, not from its key.
                    if ((found == true) && (kvp.Value.DISP_NAME == p.DispName))
                    {
                        // add to the total

                        FieldInformation fieldInfotmp = FieldInformation.GetFieldInformation("DELIVERY_INSTR", true);
                        // The cached values are text: the first two characters are removed before
                        // parsing, and the result is rounded to two decimals.
                        double TotalPositionTmp = double.Parse(kvp.Value.GetVal(fieldInfotmp).Remove(0, 2));
                        TotalPositionTmp = Math.Round(TotalPositionTmp, 2);

                        TotalPosition = TotalPosition + TotalPositionTmp;
                        fieldInfotmp = FieldInformation.GetFieldInformation("AVG_PRICE", true);

                        double TotalAvgPriceTmp = double.Parse(kvp.Value.GetVal(fieldInfotmp).Remove(0, 2));
                        TotalAvgPriceTmp = Math.Round(TotalAvgPriceTmp, 2);

                        TotalCost = TotalCost + TotalPositionTmp * TotalAvgPriceTmp;
                    }

                }

                // Quantity-weighted mean; example: 100 at 10.00 and 300 at 12.00 give a cost of
                // 4600 over 400, i.e. 11.50. With a zero total the quotient is not used, because
                // the row below is then not written.
                TotalAvgPrice = TotalCost / TotalPosition;

                // update the "all" cache entry

                if (TotalPosition != 0)
                {
                    // Only a nonzero total writes the All entry; when neutral holdings net to
                    // zero, whatever All row was there stays in the book.
                    Row rowAll = new Row(new List<Field>
                    {
                        new Field(_fiAccount, FieldType.StringScalar, "All"),
                        new Field(_fiPosAvgPrc, FieldType.DoubleScalar, TotalAvgPrice),
                        new Field(_fiPosPos, FieldType.DoubleScalar, TotalPosition),
                        new Field(_fiPosSymbol, FieldType.StringScalar, p.DispName),
                    }.ToArray());

                    // This key begins with All, which the skip in the loop above matches.
                    DataCacheRecord recordAll = new DataCacheRecord("All" + "-" + p.DispName, rowAll);
                    _cache.NewPositionBook.AddItem(recordAll);
                }
            }

        }

        /// <summary>
        /// Copies every field of each deposit record's row, appends the composite account field,
        /// and stores the result in the balance book keyed by that account text, so a later record
        /// for the same account is stored under the same key.
        /// </summary>
        private void OnBalance(object sender, DataEventArgs<DepositRecord> dataEventArgs)
        {
            if (dataEventArgs.Response)
                Log.Info("OrderRtd: got {0} balance records", dataEventArgs.Count);
            else if (!_balanceUpdated)
            {
                Log.Info("OrderRtd: got first balance update");
                _balanceUpdated = true;
            }

            foreach (var b in dataEventArgs)
            {
                var account = $"{b.Bank},{b.Branch},{b.Customer},{b.Deposit}";

                // The fields are copied into a list because one more is appended and the new Row
                // is built from an array.
                Row recordRow = b.ToRow();
                var additionals = new List<Field>();
                foreach (Field field in recordRow)
                {
                    additionals.Add(field);
                }

                additionals.Add(new Field(_fiAccount, FieldType.StringScalar, account));

                Row row1 = new Row(additionals.ToArray());

                _cache.NewBalanceBook.AddItem(new DataCacheRecord(account, row1));
            }
        }
    }
}

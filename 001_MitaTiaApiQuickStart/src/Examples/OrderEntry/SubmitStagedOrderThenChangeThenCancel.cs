/*
 * Runs an order-entry example that submits a staged stock order through an order cache, changes
 * its volume once the order is live, and cancels it once the change completes. Run starts the
 * cache, waits for the cache's live signal, submits the order once, and then loops on an
 * auto-reset event that the order handler sets after each batch of records. The order handler acts
 * as a state machine. It stores the latest submit and change records for the order's tag, and
 * picks the next step from the order's current status and the State field. The order's parameters
 * come from the settings singleton, which UpdateDefaults reads just before the order is submitted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using MitaTia.Api.Settings;

namespace MitaTiaApiQuickStart.Examples.OrderEntry
    {
    internal class SubmitStagedOrderThenChangeThenCancel : Example
        {
        /// <summary>
        /// Passes the example's name, description and category to the base class. It also fills
        /// _expMap, so that expiration text from settings can be turned into builder values.
        /// </summary>
        public SubmitStagedOrderThenChangeThenCancel() : base("OrderEntry", "submit staged order, then change, then cancel", ExampleCategory.OrderEntry, false)
            {
            _usesRoute = false;
            _testSymbolsOnly = false;
            UsesSettings = true;
            // "cancel" is the only value CacheOnOnOrder checks for, and it turns on the
            // change-then-cancel sequence.
            _staged_type = "cancel";

            _expMap.Add("DAY", OrderBuilder.Expiration.DAY);
            _expMap.Add("GTC", OrderBuilder.Expiration.GTC);
            }

        protected override void Run(ToolkitApp app)
            {
            // wait for a connection
            using (_order_cache = new OrderCache(app))
                {
                Int32 upload_count = 0;
                _order_cache.OnOrder += CacheOnOnOrder;
                _order_cache.OnLive += CacheOnLive;
                _state = State.WaitingForConnect;

                // start the cache
                _order_cache.Start();

                // Blocks with no timeout until CacheOnLive signals, so Run waits for as long as
                // the cache takes to go live.
                _cacheOrderLive.WaitOne();

                // The handler sets OrderDone once the order is DELETED or COMPLETED, and that ends
                // this loop.
                while (_state != State.OrderDone && _state != State.ConnectionFailed)
                    {
                    // upload_count makes sure the order is submitted only on the first pass; later
                    // passes only wait for updates.
                    if (upload_count < 1)
                        {
                        _state = State.OrderInPlay;
                        SubmitStagedOrder(_order_cache);
                        upload_count++;
                        }

                    // Every handler call and every change or cancel submission sets _event, so the
                    // 30000 timeout starts again with each batch of updates.
                    if (!WaitAny(30000, _event))
                        {
                        WriteLine("TIMED OUT WAITING FOR RESPONSE");
                        break;
                        }
                    }
                }

            WriteLine("DONE");
            }

        private void CacheOnLive(object sender, EventArgs e)
            {
            // Releases the blocking wait in Run.
            _cacheOrderLive.Set();
            }

        private void Log(string fmt, params object[] args)
            {
            // The console gets the formatted text, while the message log gets the format string
            // and the arguments separately.
            WriteLine(string.Format(fmt, args));
            MessageAppEx.LogSev(Severity.Info, fmt, args);
            }

        /// <summary>
        /// Records whose tag differs from _tagOrd are ignored, but _event is still set at the end
        /// of every batch.
        /// </summary>
        private void CacheOnOnOrder(object sender, DataEventArgs<OrderRecord> dataEventArgs)
            {
            foreach (OrderRecord order in dataEventArgs)
                {
                if (order.OrderTag == _tagOrd)
                    {
                    switch (order.Type)
                        {
                        case "UserSubmitStagedOrder":
                        case "UserSubmitOrder":
                            {
                            Log("    .... Book Update: {0} , status={1}, quantity={2}",
                            order.DispName, order.CurrentStatus, order.Volume);
                            // Later status checks index _current[_tagOrd] directly, so a submit
                            // record for this tag must arrive before any other record type, or the
                            // indexer throws KeyNotFoundException.
                            _current[order.OrderTag] = order;
                            break;
                            }
                        case "ExchangeAcceptOrder":
                            {
                            Log("    .... Order Accepted: {0}", order.DispName);
                            break;
                            }
                        case "ClerkRejectOrder":
                            {
                            Log("    .... ORDER REJECTED: {0}", order.DispName);
                            break;
                            }
                        case "ExchangeKillOrder":
                            {
                            Log("    .... ORDER KILLED: {0}", order.DispName);
                            break;
                            }
                        case "ExchangeTradeOrder":
                            {
                            Log("    .... Fill: {0} {1} {2} at {3}",
                            order.Buyorsell, order.Volume, order.DispName, order.Price);
                            break;
                            }
                        case "UserSubmitChange":
                            {
                            Log("    .... Change: {0}  {1}  {2}",
                            order.DispName, order.Type, order.Volume);
                            // Keeps the latest change record so the check below can see when the
                            // change reaches COMPLETED.
                            _chgRecord[order.OrderTag] = order;
                            break;
                            }
                        case "UserSubmitCancel":
                            {
                            Log("    .... Cancel: {0}  {1}",
                            
                            order.DispName, order.Type);
                            break;
                            }
                        default:
                            {
                            Log("    .... Other Update: {0}  {1}  {2}",
                            order.DispName, order.Type, order.Volume);
                            break;
                            }
                        }
                    // Traced: the first LIVE update while OrderInPlay submits the change and moves
                    // to ChangePending. A later update whose change record is COMPLETED submits
                    // the cancel and moves to CancelPending. The continue skips the done checks
                    // for that record.
                    if (_current[_tagOrd].CurrentStatus == "LIVE")
                        {
                        // The state guard makes sure the change is sent only once per run.
                        if (_staged_type == "cancel" && _state != State.ChangePending && _state != State.CancelPending)
                            {
                            Log("Submitting Change on Staged Order ... ");
                            _state = State.ChangePending;
                            SubmitChange();
                            continue;
                            }
                        if (_state == State.ChangePending && _chgRecord.ContainsKey(_tagOrd) && _chgRecord[_tagOrd].CurrentStatus == "COMPLETED")
                            {
                             Log("Submitting Cancel for Staged Order ... ");
                             _state = State.CancelPending;
                             SubmitCancel();
                             continue;
                             }
                        }

                    // DELETED, for example after the cancel, or COMPLETED marks the order as
                    // finished and lets Run's loop exit.
                    if (_current[_tagOrd].CurrentStatus == "DELETED")
                            _state = State.OrderDone;
                    if (_current[_tagOrd].CurrentStatus == "COMPLETED")
                           _state = State.OrderDone;
                    }
                }
            // Wakes Run after every batch, even when no record matched, so the wait timeout
            // restarts.
            _event.Set();
            
            }

        private enum State
            {
            WaitingForConnect,
            OrderInPlay,
            OrderDone,
            ChangePending,
            CancelPending,
            ConnectionFailed
            }

        /// <summary>
        /// Auto-reset, so each Set releases one WaitAny call in Run and then clears itself.
        /// </summary>
        private readonly AutoResetEvent _event = new AutoResetEvent(false);
        private MitaTia.Api.Settings.Settings data = MitaTia.Api.Settings.Settings.Instance;
        /// <summary>
        /// These are static, so they are shared by all instances, and they are keyed by order tag.
        /// _current is cleared on each submission, while _chgRecord is not.
        /// </summary>
        private static Dictionary<String, OrderRecord> _current = new Dictionary<String, OrderRecord>();
        private static Dictionary<String, OrderRecord> _chgRecord = new Dictionary<String, OrderRecord>();
        private string _staged_type;
  
        private static OrderCache _order_cache = null;
        

        private State _state;
        private string _symbol1;
        private string _tagOrd;
        private string _bank;
        private string _branch;
        private string _customer;
        private string _deposit;
        private string _route;
        private bool _claim_required;
        private bool _buy_to_cover1;
        private string _currency;
        private string _exchange1;

        private OrderBuilder.Expiration _expiration;

        /// <summary>
        /// Overwritten by UpdateDefaults before it is used.
        /// </summary>
        private OrderBuilder.BuySell _buy_sell1 = OrderBuilder.BuySell.SELL;
        private Int32 _volume1 = 100;
        private double _price;

        private string _price_type;
        private string _temp_price;
        string _OMS_manager1;
        string _OMS_trader1;
        string _OMS_custodian1;
        string _OMS_strategy1_1;
        string _OMS_strategy2_1;


        private Dictionary<String, OrderBuilder.Expiration> _expMap = new Dictionary<String, OrderBuilder.Expiration>();
        private AutoResetEvent _cacheOrderLive = new AutoResetEvent(false);

        private void UpdateDefaults()
        {
            _symbol1 = data.default_symbol1;
            _expiration = OrderBuilder.Expiration.DAY;
            // Expiration text is upper-cased and trimmed, so " gtc " becomes "GTC" and maps to
            // GTC. Any value not in the map leaves DAY in place.
            var exp = (data.default_expiration1).ToUpper().Trim();
            if (_expMap.ContainsKey(exp)) {
                if (exp == "DAY" || exp == "GTC") {
                     _expiration = _expMap[exp];
                }
            }
            // Expects the account in the form bank;branch;customer;deposit, for example "1;2;3;4".
            // With fewer than four parts, the account fields keep their previous values.
            String[] splitList = data.default_neutral_account.Split(';');

            if (splitList.Length > 3) {
                _bank = splitList[0];
                _branch = splitList[1];
                _customer = splitList[2];
                _deposit = splitList[3];
            }
            _route = "NONE";
            _currency = data.default_currency1;
            _exchange1 = data.default_exchange1;
            _volume1 = data.default_volume1;
            _claim_required = data.claim_required;
            _buy_to_cover1 = false;

            // A value equal to buy_to_cover_value means BUY with the buy-to-cover flag set. Any
            // other value is cast directly to the BuySell enum.
            if (data.buy_sell1 == data.buy_to_cover_value) {
                _buy_sell1 = OrderBuilder.BuySell.BUY;
                _buy_to_cover1 = true;
            } else {
                _buy_sell1 = (OrderBuilder.BuySell)data.buy_sell1;
            }

            _price = data.default_price;
            _price_type = data.default_price_type;

            _OMS_manager1 = data.default_oms_manager;
            _OMS_trader1 = data.default_oms_trader;
            _OMS_custodian1 = data.default_custodian;
            _OMS_strategy1_1 = data.default_user_strategy;
            _OMS_strategy2_1 = data.default_reason_code;
        }



        void SubmitStagedOrder(OrderCache _cache)
            {
            UpdateDefaults();

            var builder = new OrderBuilder(_cache);
            // Marks the order as staged and passes the claim_required setting along.
            builder.SetStagedOrder(_claim_required);

            builder.SetAccount(_bank, _branch, _customer, _deposit, OrderBuilder.AccountType.Cash);
            builder.SetSymbol(_symbol1, _exchange1, OrderBuilder.SecurityType.STOCK);
            builder.SetBuySell(_buy_sell1);

            if (OrderBuilder.BuySell.BUY == _buy_sell1 && _buy_to_cover1)
                {
                // Set only for buy-to-cover orders, which UpdateDefaults has already turned into
                // BUY.
                builder.Set("TO_OPEN_POS", FieldType.IntScalar, 101);
                }

            builder.SetExpiration(_expiration);

            builder.SetRoute(_route);

            builder.SetVolume(_volume1);

            // Only "LMT" produces a limit order. The price is turned into a string (12.5 becomes
            // "12.5") and read with the Cents basecode. Any other price type sends a market order.
            if (_price_type == "LMT")
                {
                _temp_price = _price.ToString();
                var price = new Price(_temp_price, Basecode.Cents);
                builder.SetPriceLimit(price);
                }
            else
                {
                builder.SetPriceMarket();
                }

            builder.Set("BELTAFEN_OMS_MANAGER", FieldType.StringScalar, _OMS_manager1);
            builder.Set("BELTAFEN_OMS_TRADER", FieldType.StringScalar, _OMS_trader1);
            builder.Set("USER_STRATEGY", FieldType.StringScalar, _OMS_strategy1_1);
            builder.Set("REASON_CODE", FieldType.StringScalar, _OMS_strategy2_1);
            builder.Set("CUSTODIAN", FieldType.StringScalar, _OMS_custodian1);
            builder.Set("CURRENCY", FieldType.StringScalar, _currency);

            // The tag is stored before submission so the handler can match incoming records to
            // this order.
            _tagOrd = builder.OrderTag;

            // Clears the previous run's records so a stale status can't trigger a change or end
            // the loop.
            _current.Clear();

            _cache.SubmitOrder(builder);
            }


        void SubmitChange()
            {
            if (_order_cache == null)
                return;
            // A change is sent only while the stored record shows LIVE; otherwise it is logged and
            // skipped.
            if (_current[_tagOrd].CurrentStatus != "LIVE") {
                Log("    .... Aborting Staged Pair Change one or more Pair components is not live");
                return;
            }
            var builder = new ChangeBuilder(_order_cache, _current[_tagOrd]);
            // Integer division halves the volume: 100 becomes 50 and 101 also becomes 50.
            builder.SetVolume(_volume1 / 2);
            _order_cache.SubmitChange(builder);
            // Wakes Run's loop so it goes on waiting for the change's updates.
            _event.Set();
            }

        void SubmitCancel()
            {
            if (_order_cache == null)
                return;
            // The cancel is built from the latest submit record and carries a fixed REASON text.
            var builder = new CancelBuilder(_current[_tagOrd], false);
            builder.Set("REASON", FieldType.StringScalar, "User Cancel via API");
            _order_cache.SubmitCancel(builder);
            _event.Set();
            }
            
        }
    }

/*
 * Submits a staged pair order (two staged stock legs wrapped in one compound pair) through an
 * order cache, then follows book updates for the three order tags until they finish. Run starts
 * the cache and blocks until its live event fires. It then submits once and waits on a shared
 * event that the order handler sets after each batch of records, giving up after 30000 ms without
 * a signal. The handler keeps the latest record per tag. When the staged type is "cancel" and all
 * three orders are LIVE, it submits a change, and once the change records for all three read
 * COMPLETED it cancels the pair. The run ends when all three orders read DELETED or all read
 * COMPLETED.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using MitaTia.Api.Settings;
using Level = MitaTia.Api.Application.Severity;

namespace MitaTiaApiQuickStart.Examples.OrderEntry
{
	/// <summary>
	/// Most field initialisers are overwritten by UpdateDefaults from Settings.Instance each time
	/// an order is built; spread, cash and benchmark values keep their initial zeros.
	/// </summary>
	class SubmitStagedPair : Example
	{
	    /// <summary>
	    /// OrderInPlay is set at submission, ChangePending and CancelPending keep the change from
	    /// going out twice, and Run's loop exits on OrderDone or ConnectionFailed.
	    /// </summary>
	    enum State {WaitingForConnect, OrderInPlay, OrderDone, ChangePending, CancelPending, ConnectionFailed};

        /// <summary>
        /// Compared only against "cancel"; any other value makes the run wait for the pair to
        /// complete or be deleted, with no change or cancel sent.
        /// </summary>
        private string _staged_type;

        private State _state;

        string _pairSymbol = "!Pair";
        string _symbol1;
        string _symbol2;
        /// <summary>
        /// Captured from the builders just before submission; the book handler ignores records
        /// whose OrderTag matches none of the three tags.
        /// </summary>
        string _tagPair;
        string _tagLeg1;
        string _tagLeg2;
        Field _ordDir;

	    /// <summary>
	    /// Set by the handler after each batch and by SubmitChange and SubmitCancel; Run waits on
	    /// it for up to 30000 ms per loop turn. Because it auto-resets, several sets before one
	    /// wait count as a single wake-up.
	    /// </summary>
	    readonly AutoResetEvent _event = new AutoResetEvent(false);
	    /// <summary>
	    /// Latest submit-type record per tag (pair and both legs). It is static and cleared just
	    /// before each submission, so a count of three means all three current orders have
	    /// reported.
	    /// </summary>
	    static readonly Dictionary<string, OrderRecord> _current = new Dictionary<string,OrderRecord>();
        /// <summary>
        /// Latest UserSubmitChange record per tag; the cancel step needs all three entries present
        /// and COMPLETED.
        /// </summary>
        static readonly Dictionary<string, OrderRecord> _chgRecord = new Dictionary<string, OrderRecord>();
	    /// <summary>
	    /// Assigned and disposed by Run's using block; SubmitChange and SubmitCancel return without
	    /// acting while it is null.
	    /// </summary>
	    static OrderCache _order_cache = null;

        Settings data = Settings.Instance;
	    private string _bank;
        private string _branch;
        private string _customer;
        private string _deposit;
        private OrderBuilder.BuySell _buy_sell1 = OrderBuilder.BuySell.BUY;
        private OrderBuilder.BuySell _buy_sell2 = OrderBuilder.BuySell.SELL;
        private int _volume1 = 100;
        private int _volume2 = 100;
        private string _route;
        private OrderBuilder.PairType _pair_type;
        private double _pair_ratio;
        private double _pair_spread = 0.0;
        private double _pair_cash = 0.0;
        private double _pair_target;
        private double _pair_bench1 = 0.0;
        private double _pair_bench2 = 0.0;
        private bool _claim_required = false;
        private bool _buy_to_cover1 = false;
        private bool _buy_to_cover2 = false;
        private string _currency;
        private string _exchange1;
        private string _exchange2;
        private string _OMS_manager1;
        private string _OMS_trader1;
        private string _OMS_custodian1;
        private string _OMS_strategy1_1;
        private string _OMS_strategy2_1;
        private string _OMS_manager2;
        private string _OMS_trader2;
        private string _OMS_custodian2;
        private string _OMS_strategy1_2;
        private string _OMS_strategy2_2;

	    private OrderBuilder.Expiration _expiration;
		/// <summary>
		/// Sent on both legs, on the pair change and on the cancel.
		/// </summary>
		private string _mifid_idm = "Investment Decision Maker";

        /// <summary>
        /// Keys are upper-case codes matched against the trimmed settings value; UpdateDefaults
        /// accepts only DAY and GTC from it.
        /// </summary>
        private Dictionary<string, OrderBuilder.Expiration> _expMap = new Dictionary<string, OrderBuilder.Expiration>();

        /// <summary>
        /// sTable and sLabel go to the base Example; stType selects the follow-up flow handled in
        /// CacheOnOnOrder.
        /// </summary>
        public SubmitStagedPair(string sTable, string sLabel, string stType)
                : base(sTable, sLabel, ExampleCategory.OrderEntry, false)
        {
            _usesRoute = false;
            _testSymbolsOnly = false;
            UsesSettings = true;

            _staged_type = stType;

            _expMap.Add("CLO", OrderBuilder.Expiration.CLO);
            _expMap.Add("DAY", OrderBuilder.Expiration.DAY);
            _expMap.Add("FOK", OrderBuilder.Expiration.FOK);
            _expMap.Add("GTC", OrderBuilder.Expiration.GTC);
            _expMap.Add("NOW", OrderBuilder.Expiration.NOW);
            _expMap.Add("OPG", OrderBuilder.Expiration.OPG);
            _expMap.Add("GTX", OrderBuilder.Expiration.GTX);
        }

	    protected override void Run(ToolkitApp app)
	    {
	        // The using block disposes the cache when the loop ends, including after a timeout
	        // break.
	        using (_order_cache = new OrderCache(app))
	        {
				var i = 0;

	            // Handlers are attached before Start, so events raised once the cache starts reach
	            // them.
	            _order_cache.OnOrder += CacheOnOnOrder;
	            _order_cache.OnLive += CacheOnLive;

	            _state = State.WaitingForConnect;
	            _order_cache.Start();
				// Blocks with no timeout until CacheOnLive fires; nothing is submitted before
				// then.
				_cacheOrderLive.WaitOne();

	            while ((_state != State.OrderDone) && (_state != State.ConnectionFailed))
	            {
	                // The counter limits submission to the first loop turn; later turns only wait
	                // for updates.
	                if (i < 1)
	                {
	                    _state = State.OrderInPlay;
	                    SubmitStagedPairOrder(_order_cache);
						i++;
					}
					// When WaitAny reports no signal within 30000 ms, the run logs a timeout and
					// leaves the loop whatever the state.
					if (!WaitAny(30000, _event))
					{
						WriteLine("TIMED OUT WAITING FOR RESPONSE");
						break;
					}
				}
			}
			WriteLine("DONE");
		}
	    /// <summary>
	    /// Set only by CacheOnLive and consumed once by Run before the order is submitted.
	    /// </summary>
	    private readonly AutoResetEvent _cacheOrderLive = new AutoResetEvent(false);
		void CacheOnLive(object sender, EventArgs e)
		{
			_cacheOrderLive.Set();
		}

		/// <summary>
		/// Writes the formatted text to the example output and passes the raw format and arguments
		/// to the message log at Info severity.
		/// </summary>
		private void Log(string fmt, params object[] args)
		{
			WriteLine(string.Format(fmt, args));
			MessageAppEx.LogSev(Level.Info, fmt, args);
		}

	    void CacheOnOnOrder(object sender, DataEventArgs<OrderRecord> dataEventArgs)
        {
            // A batch can hold several records. Each is checked against the three tags, and the
            // shared event is set once after the whole batch.
            foreach (OrderRecord record in dataEventArgs)
            {
                if (record.OrderTag == _tagLeg1 || record.OrderTag == _tagLeg2 || record.OrderTag == _tagPair)
                {
                    // Only the two submit record kinds update _current, so the statuses compared
                    // below come from them; accept, reject, kill, fill and cancel records are only
                    // logged.
                    switch (record.Type)
                    {
                        case "UserSubmitCompoundOrder":
                            Log("    .... Book Update: PAIR, status={0}", record.CurrentStatus);
                            _current[record.OrderTag] = record;
                            break;
                        case "UserSubmitStagedOrder":
                        case "UserSubmitOrder":
                            Log("    .... Book Update: {0} LEG, status={1}, quantity={2}", record.DispName, record.CurrentStatus, record.Volume);
                            _current[record.OrderTag] = record;
                            break;
                        case "ExchangeAcceptOrder":
                            Log("    .... Order Accepted: {0}", record.DispName);
                            break;
                        case "ClerkRejectOrder":
                            Log("    .... ORDER REJECTED: {0}", record.DispName);
                            break;
                        case "ExchangeKillOrder":
                            Log("    .... ORDER KILLED: {0}", record.DispName);
                            break;
                        case "ExchangeTradeOrder":
                            Log("    .... Fill: {0} {1} {2} at {3}", record.Buyorsell, record.Volume, record.DispName, record.Price);
                            break;
                        case "UserSubmitChange":
                            Log("    .... Change: {0}  {1}  {2}", record.DispName, record.Type, record.Volume);
                            _chgRecord[record.OrderTag] = record;
                            break;
                        case "UserSubmitCancel":
                            Log("    .... Cancel: {0}  {1}", record.DispName, record.Type);
                            break;
                        default:
                            Log("    .... Other Update: {0}  {1}  {2}", record.DispName, record.Type, record.Volume);
                            break;
                    }

                    // Status checks wait until the pair and both legs have each reported, so the
                    // indexers below always find their keys.
                    if (_current.Count == 3)
                    {
                        if ((_current[_tagPair].CurrentStatus == "LIVE") && (_current[_tagLeg1].CurrentStatus == "LIVE") && (_current[_tagLeg2].CurrentStatus == "LIVE"))
                        {
                            // The state guard sends the change only once, although more LIVE
                            // updates keep arriving while it is pending; continue skips the
                            // remaining checks for this record only.
                            if ((_staged_type == "cancel") && (_state != State.ChangePending) && (_state != State.CancelPending))
                            {
                                Log("Submitting Change on Compound and Leg Orders ... ");
                                _state = State.ChangePending;
                                SubmitChange();
                                continue;
                            }
                            // The cancel goes out only after a change was sent, every change
                            // record reads COMPLETED and the orders themselves still read LIVE.
                            if ((_state == State.ChangePending) &&
                                _chgRecord.ContainsKey(_tagPair) && _chgRecord.ContainsKey(_tagLeg1) && _chgRecord.ContainsKey(_tagLeg2) &&
                                (_chgRecord[_tagPair].CurrentStatus == "COMPLETED") && (_chgRecord[_tagLeg1].CurrentStatus == "COMPLETED") && (_chgRecord[_tagLeg2].CurrentStatus == "COMPLETED"))
                            {
                                Log("Submitting Cancel for Pair Order ... ");
                                _state = State.CancelPending;
                                SubmitCancel();
                                continue;
                            }
                        }
                        // All three DELETED ends the cancel flow, and all three COMPLETED ends a
                        // run without it; mixed statuses keep the loop waiting.
                        if ((_current[_tagPair].CurrentStatus == "DELETED") && (_current[_tagLeg1].CurrentStatus == "DELETED") && (_current[_tagLeg2].CurrentStatus == "DELETED"))
                        {
                            _state = State.OrderDone;
                        }
                        if ((_current[_tagPair].CurrentStatus == "COMPLETED") && (_current[_tagLeg1].CurrentStatus == "COMPLETED") && (_current[_tagLeg2].CurrentStatus == "COMPLETED"))
                        {
                            _state = State.OrderDone;
                        }
                    }
                }
            }

            // Set even for batches with no matching record, so any cache activity restarts Run's
            // 30000 ms wait.
            _event.Set();
        }

        /// <summary>
        /// Reloads order parameters from Settings.Instance before every submission, so a settings
        /// change takes effect on the next run.
        /// </summary>
        private void UpdateDefaults()
        {
            // Pair parameters ...
            _pairSymbol = "!Pair";

            // Leg parameters ...
            _symbol1 = data.default_symbol1;
            _symbol2 = data.default_symbol2;
            _expiration = OrderBuilder.Expiration.DAY;
            // For example, " gtc" becomes "GTC" and is used, while "FOK" is in the map but is not
            // accepted, so DAY stays.
            String exp = data.default_expiration1.ToUpper().Trim();
            if (_expMap.ContainsKey(exp))
            {
                if ((exp=="DAY") || (exp=="GTC"))
                {
					_expiration = _expMap[exp];
                }
            }
            // The neutral account must split on ';' into at least four parts, read as bank,
            // branch, customer and deposit (for example "B;BR;C;D"). Extra parts are ignored, and
            // fewer parts leave the previous values in place.
            string[] accountPair = data.default_neutral_account.Split(';');
            if (accountPair.Length > 3)
            {
                _bank = accountPair[0];
                _branch = accountPair[1];
                _customer = accountPair[2];
                _deposit = accountPair[3];
            }
            _route = "NONE";
            _currency = data.default_currency1;
            _exchange1 = data.default_exchange1;
            _exchange2 = data.default_exchange2;
            _volume1 = data.default_volume1;
            _volume2 = data.default_volume2;
            _claim_required = data.claim_required;
            _buy_to_cover1 = _buy_to_cover2 = false;
            // A side setting equal to buy_to_cover_value becomes BUY with the buy-to-cover flag,
            // which later adds TO_OPEN_POS; any other value is cast straight to BuySell.
            if (data.buy_sell1 == data.buy_to_cover_value)
            {
                _buy_sell1 = OrderBuilder.BuySell.BUY;
                _buy_to_cover1 = true;
            }
            else
            {
                _buy_sell1 = (OrderBuilder.BuySell)data.buy_sell1;
            }
            if (data.buy_sell2 == data.buy_to_cover_value)
            {
                _buy_sell2 = OrderBuilder.BuySell.BUY;
                _buy_to_cover2 = true;
            }
            else
            {
                _buy_sell2 = (OrderBuilder.BuySell)data.buy_sell2;
            }

            // Both legs get the same OMS manager, trader, custodian, strategy and reason code.
            _OMS_manager1 = data.default_oms_manager;
            _OMS_trader1 = data.default_oms_trader;
            _OMS_custodian1 = data.default_custodian;
            _OMS_strategy1_1 = data.default_user_strategy;
            _OMS_strategy2_1 = data.default_reason_code;

            _OMS_manager2 = data.default_oms_manager;
            _OMS_trader2 = data.default_oms_trader;
            _OMS_custodian2 = data.default_custodian;
            _OMS_strategy1_2 = data.default_user_strategy;
            _OMS_strategy2_2 = data.default_reason_code;

            // Needed for staged order resetting as staged child ...
            _pair_type = OrderBuilder.PairType.DollarPrem;
            // With DollarPrem fixed here, SubmitStagedPairOrder takes only its DollarPrem branch,
            // and the target equals the ratio, 0.75.
            _pair_ratio = 0.75;
            _pair_target = _pair_ratio;
        }

        /// <summary>
        /// Builds both staged legs and passes them into the compound builder, so only the pair is
        /// handed to the cache.
        /// </summary>
        private void SubmitStagedPairOrder(OrderCache _cache)
	    {
            UpdateDefaults();

            var leg1 = new OrderBuilder(_cache);
            leg1.SetStagedOrder(_claim_required);
            leg1.SetAccount(_bank, _branch, _customer, _deposit, OrderBuilder.AccountType.Cash);
            leg1.SetSymbol(_symbol1, _exchange1, OrderBuilder.SecurityType.STOCK);
            leg1.SetBuySell(_buy_sell1);
            if ((OrderBuilder.BuySell.BUY == _buy_sell1) && _buy_to_cover1)
            {
                // Added only when the side is BUY and the buy-to-cover flag is set; leg 2 and the
                // pair follow the same rule.
                leg1.Set("TO_OPEN_POS", FieldType.IntScalar, 101);
            }
            leg1.SetExpiration(_expiration);
            leg1.SetPriceMarket();
            leg1.SetRoute(_route);
            leg1.SetVolume(_volume1);
            leg1.Set("BELTAFEN_OMS_MANAGER", FieldType.StringScalar, _OMS_manager1);
            leg1.Set("BELTAFEN_OMS_TRADER", FieldType.StringScalar, _OMS_trader1);
            leg1.Set("USER_STRATEGY", FieldType.StringScalar, _OMS_strategy1_1);
            leg1.Set("REASON_CODE", FieldType.StringScalar, _OMS_strategy2_1);
            leg1.Set("CUSTODIAN", FieldType.StringScalar, _OMS_custodian1);
            leg1.Set("CURRENCY", FieldType.StringScalar, _currency);
            leg1.Set("SPREAD_LEG_1_CURRENCY", FieldType.StringScalar, _currency);
            leg1.Set("SPREAD_LEG_1_SIDE", FieldType.StringScalar, _buy_sell1.ToString());
            leg1.Set("SPREAD_LEG_1_SYMBOL", FieldType.StringScalar, _symbol1);
            leg1.Set("MIFID_IDM", FieldType.StringScalar, _mifid_idm);

            var leg2 = new OrderBuilder(_cache);
            leg2.SetStagedOrder(_claim_required);
            leg2.SetAccount(_bank, _branch, _customer, _deposit, OrderBuilder.AccountType.Cash);
            leg2.SetSymbol(_symbol2, _exchange2, OrderBuilder.SecurityType.STOCK);
            leg2.SetBuySell(_buy_sell2);
            if ((OrderBuilder.BuySell.BUY == _buy_sell2) && _buy_to_cover2)
            {
                leg2.Set("TO_OPEN_POS", FieldType.IntScalar, 101);
            }
            leg2.SetExpiration(_expiration);
            leg2.SetPriceMarket();
            leg2.SetRoute(_route);
            leg2.SetVolume(_volume2);
            leg2.Set("BELTAFEN_OMS_MANAGER", FieldType.StringScalar, _OMS_manager2);
            leg2.Set("BELTAFEN_OMS_TRADER", FieldType.StringScalar, _OMS_trader2);
            leg2.Set("USER_STRATEGY", FieldType.StringScalar, _OMS_strategy1_2);
            leg2.Set("REASON_CODE", FieldType.StringScalar, _OMS_strategy2_2);
            leg2.Set("CUSTODIAN", FieldType.StringScalar, _OMS_custodian2);
            leg2.Set("CURRENCY", FieldType.StringScalar, _currency);
            leg2.Set("SPREAD_LEG_2_CURRENCY", FieldType.StringScalar, _currency);
            leg2.Set("SPREAD_LEG_2_SIDE", FieldType.StringScalar, _buy_sell2.ToString());
            leg2.Set("SPREAD_LEG_2_SYMBOL", FieldType.StringScalar, _symbol2);
            leg2.Set("MIFID_IDM", FieldType.StringScalar, _mifid_idm);

            // The pair takes its side, volume and buy-to-cover handling from leg 1 and uses the
            // synthetic pair symbol with no exchange.
            var pair = new CompoundOrderBuilder(_cache, CompoundOrderBuilder.CompoundOrderType.Pair, leg1, leg2);
            pair.SetAccount(_bank, _branch, _customer, _deposit, OrderBuilder.AccountType.Cash);
            pair.SetSymbol(_pairSymbol, null, OrderBuilder.SecurityType.SYNTHETIC);
            pair.SetBuySell(_buy_sell1);
            if ((OrderBuilder.BuySell.BUY == _buy_sell1) && _buy_to_cover1)
            {
                pair.Set("TO_OPEN_POS", FieldType.IntScalar, 101);
            }
            pair.SetExpiration(_expiration);
            pair.SetPriceMarket();
            pair.SetVolume(_volume1);
            pair.SetRoute(_route);
            pair.Set("CURRENCY", FieldType.StringScalar, _currency);
            pair.Set("SPREAD_CURRENCY", FieldType.StringScalar, _currency);
            pair.Set("SPREAD_LEG_1_CURRENCY", FieldType.StringScalar, _currency);
            pair.Set("SPREAD_LEG_2_CURRENCY", FieldType.StringScalar, _currency);
            pair.Set("SPREAD_LEG_1_SIDE", FieldType.StringScalar, _buy_sell1.ToString());
            pair.Set("SPREAD_LEG_2_SIDE", FieldType.StringScalar, _buy_sell2.ToString());
            pair.Set("SPREAD_LEG_1_SYMBOL", FieldType.StringScalar, _symbol1);
            pair.Set("SPREAD_LEG_2_SYMBOL", FieldType.StringScalar, _symbol2);

            // Each branch gives the pair and both legs the same pair parameters. Ratio also sends
            // cash and spread limit, and RelReturn adds benchmarks on the pair only.
            if (_pair_type == OrderBuilder.PairType.Ratio)
            {
                pair.SetMitaTiaPairParameters(_pair_type, ratio: _pair_ratio, cash: _pair_cash, spreadLimit: _pair_spread);
                leg1.SetMitaTiaPairParameters(_pair_type, ratio: _pair_ratio, cash: _pair_cash, spreadLimit: _pair_spread);
                leg2.SetMitaTiaPairParameters(_pair_type, ratio: _pair_ratio, cash: _pair_cash, spreadLimit: _pair_spread);
            }
            else if (_pair_type == OrderBuilder.PairType.DollarPrem)
            {
                pair.SetMitaTiaPairParameters(_pair_type, ratio: _pair_ratio);
                leg1.SetMitaTiaPairParameters(_pair_type, ratio: _pair_ratio);
                leg2.SetMitaTiaPairParameters(_pair_type, ratio: _pair_ratio);
            }
            else if (_pair_type == OrderBuilder.PairType.RelReturn)
            {
                pair.Set("PAIR_LEG_1_BENCHMARK", FieldType.DoubleScalar, _pair_bench1);
                pair.Set("PAIR_LEG_2_BENCHMARK", FieldType.DoubleScalar, _pair_bench2);
                pair.SetMitaTiaPairParameters(_pair_type, spreadLimit: _pair_spread);
                leg1.SetMitaTiaPairParameters(_pair_type, spreadLimit: _pair_spread);
                leg2.SetMitaTiaPairParameters(_pair_type, spreadLimit: _pair_spread);
            }
            pair.Set("PAIR_TARGET", FieldType.DoubleScalar, _pair_target);
            leg1.Set("PAIR_TARGET", FieldType.DoubleScalar, _pair_target);
            leg2.Set("PAIR_TARGET", FieldType.DoubleScalar, _pair_target);

            // PAIR_DIRECTION is read back from the pair after its parameters are set, then copied
            // to both legs so all three agree; it must follow SetMitaTiaPairParameters.
            pair.Get("PAIR_DIRECTION", out _ordDir);
            leg1.Set("PAIR_DIRECTION", FieldType.StringScalar, _ordDir);
            leg2.Set("PAIR_DIRECTION", FieldType.StringScalar, _ordDir);


            pair.SetClaimRequired(_claim_required);

			leg1.Set("MIFID_IDM", FieldType.StringScalar, _mifid_idm);

			// Tags must be known before SubmitOrder because the handler filters on them; clearing
			// _current keeps records from an earlier submission out of the three-entry check.
			_tagLeg1 = leg1.OrderTag;
            _tagLeg2 = leg2.OrderTag;
            _tagPair = pair.OrderTag;
            _current.Clear();
            _cache.SubmitOrder(pair);
	    }

	    /// <summary>
	    /// Called from the order handler when all three orders are LIVE. It checks that again, then
	    /// builds one compound change from the three latest records.
	    /// </summary>
	    private void SubmitChange()
	    {
            if (_order_cache == null)
            {
                return;
            }
            if (!((_current[_tagPair].CurrentStatus == "LIVE") &&
                (_current[_tagLeg1].CurrentStatus == "LIVE") &&
                (_current[_tagLeg2].CurrentStatus == "LIVE")))
            {
                Log("    .... Aborting Staged Pair Change one or more Pair components is not live");
                return;
            }
            var order = new CompoundChangeBuilder(_order_cache, _current[_tagPair], _current[_tagLeg1], _current[_tagLeg2]);
            var chg = order;

            // Raises the DollarPrem ratio from the 0.75 sent at submission to 1.05.
            chg.SetMitaTiaPairParameters(OrderBuilder.PairType.DollarPrem, 1.05);

            // Each leg's new volume is double its current volume, so 100 becomes 200; the
            // fractional part is dropped by the int cast.
            int vol1 = (int)_current[_tagLeg1].Volume * 2;
            int vol2 = (int)_current[_tagLeg2].Volume * 2;
            // Each leg is null-checked, so a leg the change builder does not return keeps its
            // volume.
            var leg1 = chg.Legs(0);
            if (leg1 != null)
            {
                leg1.SetVolume(vol1);
            }
            var leg2 = chg.Legs(1);
            if (leg2 != null)
            {
                leg2.SetVolume(vol2);
            }
            // As at submission, the pair volume follows leg 1, here its doubled figure.
            order.SetVolume(vol1);
			order.Set("MIFID_IDM", FieldType.StringScalar, _mifid_idm);

			_order_cache.SubmitChange(order);

			// Wakes Run's loop so the change counts as activity within the 30000 ms wait.
			_event.Set();
        }

	    private void SubmitCancel ()
	    {
            if (_order_cache == null)
            {
                return;
            }

            // Only the pair record is cancelled, and SPREAD_NUM_LEGS is set to 2 to match the two
            // legs built.
            var cxl = new CancelBuilder(_current[_tagPair], false);
            cxl.Set("REASON", FieldType.StringScalar, "User Cancel");
            cxl.Set("SPREAD_NUM_LEGS", FieldType.IntScalar, 2);
			cxl.Set("MIFID_IDM", FieldType.StringScalar, _mifid_idm);
			_order_cache.SubmitCancel(cxl);

            _event.Set();
        }
    }
}

/*
 * Submits four staged option orders (a buy and a sell, each once to open and once to close)
 * through an OrderCache and logs the book updates that come back for them. Run starts the cache,
 * waits for its live signal, then calls SubmitOrder once. SubmitOrder reloads every value from the
 * shared Settings instance through UpdateDefaults and has SetCommonValues fill each builder, which
 * also records the builder's order tag in _tagOrdList. CacheOnOnOrder handles only records with
 * those tags and signals _event after each batch, so Run keeps waiting as long as updates arrive
 * within ten seconds of each other.
 */
using System;
using System.Collections.Generic;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using MitaTia.Api.Settings;

namespace MitaTiaApiQuickStart.Examples.OrderEntry
{
	class SubmitStagedOrderOptions : Example
	{
		// Enum Controlling Option Open/Close State.  Maps to MitaTia DataDictionary Value
		enum OptionOpenCloseState
		{
			OOC_AUTO = 0, //0 = “OPEN/CLOSE Not Specified”  
			OOC_OPEN = 100, // 100 = “OPEN”
			OOC_CLOSE = 101 //101 = “CLOSE”
		}

		enum State
		{
			WaitingForConnect,
			OrderInPlay,
			OrderDone,
			ConnectionFailed
		}

		private State _state;
		/// <summary>
		/// Signalled after each order batch. As an auto-reset event it releases one wait and then
		/// re-arms, and a Set with no waiter pending is held for the next wait.
		/// </summary>
		private readonly System.Threading.AutoResetEvent _event = new System.Threading.AutoResetEvent(false);
		private MitaTia.Api.Settings.Settings data = MitaTia.Api.Settings.Settings.Instance;

		// customer info
		string _symbol1;
		string _bank;
		string _branch;
		string _customer;
		string _deposit;
		string _route;
		string _currency;
		string _exchange1;

		// order parameters
		Dictionary<string, OrderBuilder.Expiration> _expMap = new Dictionary<string, OrderBuilder.Expiration>();
		OrderBuilder.Expiration _expiration;
		double _price;
		string _price_type;
		string _temp_price;
		bool _claim_required;
		bool _buy_to_cover1;
		OrderBuilder.BuySell _buy_sell1 = OrderBuilder.BuySell.BUY;
		/// <summary>
		/// Starts at 100 only until UpdateDefaults overwrites it with default_volume1.
		/// </summary>
		int _volume1 = 100;

		// OMS parameters
		string _OMS_manager1;
		string _OMS_trader1;
		string _OMS_custodian1;
		string _OMS_strategy1_1;
		string _OMS_strategy2_1;

		// New RT85 version two parameters
		string _mifid_idm = "Investment Decision Maker";

		// Collection of orders submitted
		List<string> _tagOrdList = new List<string>();
		/// <summary>
		/// Static, so every instance shares it. It holds the most recent submit record for each tag
		/// and is cleared at the start of each SubmitOrder.
		/// </summary>
		private static Dictionary<string, OrderRecord> _current = new Dictionary<string, OrderRecord>();

		/// <summary>
		/// Signalled by CacheOnLive. Run blocks on it before submitting, so no order goes out
		/// before the cache reports live.
		/// </summary>
		private readonly System.Threading.AutoResetEvent _cacheOrderLive = new System.Threading.AutoResetEvent(false);

		public SubmitStagedOrderOptions()
			: base("OrderEntry", "submit staged order Option OPEN/CLOSE examples", ExampleCategory.OrderEntry, false)
		{
			_usesRoute = false;
			_testSymbolsOnly = false;
			UsesSettings = true;
			_expMap.Add("DAY", OrderBuilder.Expiration.DAY);
			_expMap.Add("GTC", OrderBuilder.Expiration.GTC);
		}

		protected override void Run(ToolkitApp app)
		{
			int count = 0;
			using (OrderCache _cache = new OrderCache(app))
			{
				_cache.OnOrder += CacheOnOnOrder;
				_cache.OnLive += CacheOnLive;

				_state = State.WaitingForConnect;
				_cache.Start();

				_cacheOrderLive.WaitOne();

				while (_state != State.OrderDone && _state != State.ConnectionFailed)
				{
					// count limits SubmitOrder to a single call, so the four orders go out once
					// and later passes of the loop only wait.
					if (count < 1)
					{
						SubmitOrder(_cache);
						count++;
					}
					// Each batch handled by CacheOnOnOrder sets _event; 10000 ms with no batch
					// ends the loop.
					if (!WaitAny(10000, _event))
					{
						WriteLine("TIMED OUT WAITING FOR RESPONSE");
						break;
					}
				}
			}
			WriteLine("DONE");
		}

		void CacheOnLive(object sender, EventArgs e)
		{
			_cacheOrderLive.Set();
		}
		void Log(string fmt, params Object[] args)
		{
			WriteLine(string.Format(fmt, args));
			// The same format and arguments also go to the message log at Info severity.
			MessageAppEx.LogSev(Severity.Info, fmt, args);
		}
		private void CacheOnOnOrder(object sender, DataEventArgs<OrderRecord> dataEventArgs)
		{
			foreach (OrderRecord item in dataEventArgs)
			{
				// Records whose tag was not created by SetCommonValues are skipped, but _event is
				// still set below.
				if (_tagOrdList.Contains(item.OrderTag) == true)
				{
					switch (item.Type)
					{
						case "UserSubmitStagedOrder":
						case "UserSubmitOrder":
							Log("    .... Book Update: {0} , status={1}", item.DispName, item.CurrentStatus);
							// Find the last order found for each tag
							_current[item.OrderTag] = item;
							break;
						case "ExchangeAcceptOrder":
							Log("    .... Order Accepted: {0}", item.DispName);
							break;
						case "ClerkRejectOrder":
							Log("    .... ORDER REJECTED: {0}", item.DispName);
							break;
						case "ExchangeKillOrder":
							Log("    .... ORDER KILLED: {0}", item.DispName);
							break;
						case "ExchangeTradeOrder":
							Log("    .... Fill: {0} {1} {2} at {3}", item.Buyorsell, item.Volume, item.DispName, item.Price);
							break;
						default:
							Log("    .... Other Update: {0}  {1}", item.DispName, item.Type);
							break;
					}
				}
			}
			// Set once per batch whether or not any record matched, which restarts Run's
			// ten-second wait.
			_event.Set();
		}

		void UpdateDefaults()
		{
			_symbol1 = data.default_symbol1;

			// The account text is split on ';' into bank, branch, customer and deposit. For
			// example "B;BR;C;D" gives four parts; any other count leaves the four fields as they
			// were, which is null on a first run.
			string[] neutral_a = data.default_neutral_account.Split(';');
			if (neutral_a.Length == 4)
			{
				_bank = neutral_a[0];
				_branch = neutral_a[1];
				_customer = neutral_a[2];
				_deposit = neutral_a[3];
			}

			_expiration = OrderBuilder.Expiration.DAY;
			// For example " gtc " becomes "GTC" and selects GTC, while "IOC" is not in _expMap, so
			// DAY stays.
			var s1 = data.default_expiration1.ToUpper().Trim();
			if (_expMap.ContainsKey(s1))
			{
				if (s1 == "DAY" || s1 == "GTC")
				_expiration = _expMap[s1];
			}
			_route = "NONE";
			_currency = data.default_currency1;
			_exchange1 = data.default_exchange1;
			_volume1 = data.default_volume1;

			_claim_required = data.claim_required;

			_buy_to_cover1 = false;
			// When the configured side equals buy_to_cover_value, the side is BUY with the cover
			// flag set; otherwise the integer setting is cast straight to BuySell.
			if (data.buy_sell1 == data.buy_to_cover_value)
			{
				_buy_sell1 = OrderBuilder.BuySell.BUY;
				_buy_to_cover1 = true;
			}
			else
				_buy_sell1 = (OrderBuilder.BuySell)data.buy_sell1;

			_price = data.default_price;
			_price_type = data.default_price_type;

			_OMS_manager1 = data.default_oms_manager;
			_OMS_trader1 = data.default_oms_trader;
			_OMS_custodian1 = data.default_custodian;
			_OMS_strategy1_1 = data.default_user_strategy;
			_OMS_strategy2_1 = data.default_reason_code;
		}


		private void SubmitOrder(OrderCache _cache)
		{
			// Defaults are reloaded on every call, so settings changed since the last submit take
			// effect.
			UpdateDefaults();
			OrderBuilder neutralBuyOpenOrder = new OrderBuilder(_cache);
			OrderBuilder neutralBuyCloseOrder = new OrderBuilder(_cache);
			OrderBuilder neutralSellOpenOrder = new OrderBuilder(_cache);
			OrderBuilder neutralSellCloseOrder = new OrderBuilder(_cache);

            // Clearing first means _current reflects only records that arrive after this submit.
            _current.Clear();

            // Set parameters that are identical in all four orders submitted
            SetCommonValues(ref neutralBuyOpenOrder, OrderBuilder.BuySell.BUY, (int) OptionOpenCloseState.OOC_OPEN);
			// Orders go out in the order buy-open, buy-close, sell-open, sell-close, each right
			// after its fields and tag are set.
			_cache.SubmitOrder(neutralBuyOpenOrder);

			SetCommonValues(ref neutralBuyCloseOrder, OrderBuilder.BuySell.BUY, (int) OptionOpenCloseState.OOC_CLOSE);
			_cache.SubmitOrder(neutralBuyCloseOrder);

			SetCommonValues(ref neutralSellOpenOrder, OrderBuilder.BuySell.SELL, (int) OptionOpenCloseState.OOC_OPEN);
			_cache.SubmitOrder(neutralSellOpenOrder);

			SetCommonValues(ref neutralSellCloseOrder, OrderBuilder.BuySell.SELL, (int) OptionOpenCloseState.OOC_CLOSE);
			_cache.SubmitOrder(neutralSellCloseOrder);
		}

		void SetCommonValues(ref OrderBuilder ord, OrderBuilder.BuySell BuySellType, int OpenCloseType)
		{
            ord.SetStagedOrder(_claim_required);
            ord.SetAccount(_bank, _branch, _customer, _deposit);
			// Every order here is an option (STOCKOPT) on the settings symbol and exchange; among
			// the four orders only the side and the open/close value differ.
			ord.SetSymbol(_symbol1, _exchange1, OrderBuilder.SecurityType.STOCKOPT);
			ord.SetExpiration(_expiration);
			ord.SetRoute(_route);
			ord.SetVolume(_volume1);

			// PriceTypes: 'MKT', 'LMT', 'MOO', 'MOC', 'LOO', 'LOC', 'PEG'
			// Associated Cents - do not mix with DOLLARS
			// Associated DOLLARS - do not mix with CENTS
			// Associated MARKET - do not mix with PRICE
			// Associated STOP - do not mix with PEG
			if (_price_type == "LMT")    // Associated Cents
			{
				// Only "LMT" gives a limit price: the double is turned into text and wrapped in a
				// Price on a Cents base. Any other price type, including null, sends a market
				// order.
				_temp_price = _price.ToString();
				Price neutral_price = new Price(_temp_price, MitaTia.Api.Data.Basecode.Cents);
				ord.SetPriceLimit(neutral_price);
			}
			else
			{
				ord.SetPriceMarket();
			}

			// The Buy, Sell, SSX(Sell Short), Buy to Cover, Buy to Close designation.
			//     SELL="SELL"
			//     SELLSHORT = "SSX"
			//     BUY="BUY"
			ord.SetBuySell(BuySellType);

			// TO_OPEN_POS is a MitaTia "Option Decomposition Value" supported in RT85 v1.
			// It is "stuffed" into BELTAFEN_OMS_OPTION_TAG in RT85 v2.
			// 0 = “OPEN/CLOSE Not Specified”  
			// 100 = “OPEN”
			// 101 = “CLOSE”

			ord.Set("TO_OPEN_POS", FieldType.IntScalar, OpenCloseType);

			// The tag is recorded before the caller submits the order, so CacheOnOnOrder can match
			// the very first update for it.
			_tagOrdList.Add(ord.OrderTag);

			ord.Set("BELTAFEN_OMS_MANAGER", FieldType.StringScalar, _OMS_manager1);
			ord.Set("BELTAFEN_OMS_TRADER", FieldType.StringScalar, _OMS_trader1);
			ord.Set("USER_STRATEGY", FieldType.StringScalar, _OMS_strategy1_1);
			ord.Set("REASON_CODE", FieldType.StringScalar, _OMS_strategy2_1);
			ord.Set("CUSTODIAN", FieldType.StringScalar, _OMS_custodian1);

			ord.Set("CURRENCY",  FieldType.StringScalar, _currency);

			// RT85 version 2
			ord.Set("MIFID_IDM", FieldType.StringScalar, _mifid_idm);
		}
	}
}

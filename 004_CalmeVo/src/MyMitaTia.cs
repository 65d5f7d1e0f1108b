using CalmeVo.Cache;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace CalmeVo
{
    public class MyMitaTia
    {
        public DataCache Cache { get; private set; }

        /// <summary> keeps track of which orders we have reported on, cleared on start up. </summary>
        Dictionary<string, bool> _orderErrorsReported = new Dictionary<string, bool>();

        /// <summary> keeps track of which orders we have sent or was loaded, cleared on start up. </summary>
        Dictionary<string, bool> _orderTagsSent = new Dictionary<string, bool>();

        public MyMitaTia()
        {
        }

        /// <summary>
        /// Hooks the order events and requests all existing orders, positions and balances.
        /// </summary> 
        public void Init(DataCache cache, bool wantUpdates)
        {
            Cache = cache;

            // The event handlers below are hooked before the initial load, so events that arrive
            // during the load also reach the cache.
            ComFactoryUtil.OrderRtd.SetTradeEventTypes(2);

            //this shows the open and limit price of the order and well as the account.
            ComFactoryUtil.OrderRtd.OnNewPositionEx += new Action<string, double, double, string>(this.MyMitaTia_OnNewPositionEx);

            //shows the filled amount and avg price of the order
            ComFactoryUtil.OrderRtd.OnNewTradeEx += new Action<string, string, string, int, double, string>(this.MyMitaTia_OnNewTradeEx);

            //shows error, but only once per order, so GetOrders will return empty parameters if you request the same order
            ComFactoryUtil.OrderRtd.OnNewTradeError += new Action<string, string, string, int>(this.MyMitaTia_OnNewTradeError);

            //shows account balance
            ComFactoryUtil.OrderRtd.OnNewBalance += new Action<string, double>(this.MyMitaTia_OnNewBalance);

            //request all open orders and add them to the cache
            DoGetPositions();            
            // Rows split on '\n'; a row with fewer than two comma fields, such as the empty one
            // after a trailing newline, is skipped.
            foreach (string row in ((string)ComFactoryUtil.OrderRtd.GetOrders("", "", 2, 0)).Split('\n'))
            {
                var fields = row.Split(',');
                if (fields.Length < 2)
                    continue; //parse error?
                // Only the first field, the order id, is used; the full field data is fetched
                // again per order.
                var orderData = ComFactoryUtil.OrderRtd.GetOrderFieldData(fields[0], -1, 0);
                var order = new CalmeVo.Cache.Order(orderData);
                Cache.OrderBook.AddItem(order);
                Cache.GetOrderBook(order.Account).AddItem(order);
            }
            
            //request account balance
            foreach (string acc in ((string)ComFactoryUtil.OrderRtd.GetAccounts()).Split('\n'))
            {
                // Empty names from a trailing newline are skipped; each balance is stored through
                // the same handler that live updates use.
                if (!string.IsNullOrEmpty(acc))
                {
                    var data = ComFactoryUtil.OrderRtd.GetBalance(acc);
                    MyMitaTia_OnNewBalance(acc, data);
                }
            }

            // Updates are switched on only after the start-up load, so live events are asked for
            // only once the cache holds the loaded data.
            if (wantUpdates)
            {
                ComFactoryUtil.OrderRtd.PositionUpdate = 1;
                ComFactoryUtil.OrderRtd.SetUseExtendedPositionEvent(1);
                ComFactoryUtil.OrderRtd.TradeUpdate = 1;
                ComFactoryUtil.OrderRtd.BalanceUpdate = 1;
            }
        }

        private void DoGetPositions()
        {
            // Unlike the balance loop, empty account names are not skipped here.
            var accounts = ComFactoryUtil.OrderRtd.GetAccounts().Split('\n');
            foreach (string acc in accounts)
            {
                var rows = ComFactoryUtil.OrderRtd.GetPositions(acc, "").Split('\n');
                foreach (string row in rows)
                {
                    //stSymbol, fLong, fShort [,stExtra]
                    //If "stSymbol equals Null string then it gives all the symbols at once for the account."
                    //there doesn't seem to be a way to get stSymbol by index
                    var fields = row.Split(',');
                    double fLong, fShort;
                    // Only rows of at least three fields with numeric long and short are taken;
                    // rows carrying the optional extra field are taken too.
                    if (fields.Length >= 3 && double.TryParse(fields[1], out fLong) && double.TryParse(fields[2], out fShort))
                    {
                        string extra = ComFactoryUtil.OrderRtd.GetPositionFieldData(acc, fields[0], -1, 0);
                        var pos = new Position(fields[0], fLong, fShort);
                        // Extra is set only when non-empty, so a null result would throw here.
                        if (extra.Length > 0)
                        {
                            pos.Extra = extra;
                        }
                        Cache.GetPositionBook(acc, true).AddItem(pos);
                        Cache.GetPositionBook("All", true).AddItem(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Receives account balance updates.
        /// </summary>
        /// <param name="bsAccount">The account name.</param>
        /// <param name="dBalance">The balance.</param>
        void MyMitaTia_OnNewBalance(string bsAccount, double dBalance)
        {
            Cache.BalanceBook.AddItem(new CalmeVo.Cache.Balance(bsAccount, dBalance));
        }

        /// <summary>
        /// Records a tag so a later error event for it is reported; call this before the order can
        /// report an error, or the error is ignored as another client's.
        /// </summary>
        public void SetOrderTagsSent(string tag)
        {
            // Locks on _orderErrorsReported rather than _orderTagsSent so it shares the lock used
            // by the error handler.
            lock (_orderErrorsReported)
            {
                _orderTagsSent[tag] = true;
            }
        }

        /// <summary>
        /// Receives order error notifications.
        /// </summary>
        /// <param name="stTag">stTag is the identifier for corresponding order-trade.</param>
        /// <param name="stBuySell">buy sell</param>
        /// <param name="stSymbol">symbol</param>
        /// <param name="lToralneLind">Filled</param>
        void MyMitaTia_OnNewTradeError(string stTag, string stBuySell, string stSymbol, int lToralneLind)
        {
            // Both dictionaries are guarded by this one lock, so the sent check and the mark as
            // reported happen together and two racing error events for one tag can raise only one
            // popup.
            lock (_orderErrorsReported)
            {
                if (_orderErrorsReported.ContainsKey(stTag))
                    return;

                if (!_orderTagsSent.ContainsKey(stTag))
                    return;  // we didn't send this order, must be another client
                _orderErrorsReported[stTag] = true;
            }
            // Reached only the first time a tag this client sent reports an error; later errors
            // for the same tag, and errors for tags never sent here, return above.
            string orderText;
            try
            {
                // An empty order id is passed here, not stTag; a failing call still raises the
                // popup, with "???" as the text.
                orderText = ComFactoryUtil.OrderRtd.GetOrderFieldData("", 20684, 0);
            }
            catch (Exception)
            {
                orderText = "???";
            }
            // Runs outside the lock so the popup never blocks other event threads waiting on it.
            Popper.ErrorAsync(string.Format("Beltafen EMS reports an error with order {0} ({1} {2}): {3}", stTag, stBuySell, stSymbol, orderText));
        }

        /// <summary> Receives order trades updates. </summary>
        /// <param name="stOrderId">stOrderId identfied for a given order.</param>
        /// <param name="stBuySell">buy sell</param>
        /// <param name="stSymbol">symbol</param>
        /// <param name="lToralneLind">Filled</param>
        /// <param name="dAvgPrice">Average Price</param>
        /// <param name="stStatus">Order status message.</param>
        void MyMitaTia_OnNewTradeEx(string stOrderId, string stBuySell, string stSymbol, int lToralneLind, double dAvgPrice, string stStatus)
        {
            var account = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20692, 0);
            var timeInForceData = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20401, 0);
            var stopData = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20403, 0);
            var orderData = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20200, 0);
            var orderInfo1 = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20001, 0);
            var orderInfo2 = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20003, 0);
            var orderInfo3 = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20008, 0);
            var orderInfo4 = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, 20052, 0);
            // Joined with commas in a fixed order, so whatever reads orderInfo depends on this
            // order of the four fields.
            var orderInfo = string.Format("{0},{1},{2},{3}", orderInfo1, orderInfo2, orderInfo3, orderInfo4);
            int tif_code;
            // An unparsable or empty time in force becomes 0, and an unparsable stop price becomes
            // 0, so an order is always built.
            if (!int.TryParse(timeInForceData, out tif_code))
                tif_code = 0;
            double stopDataDouble;
            if (!double.TryParse(stopData, out stopDataDouble))
                stopDataDouble = 0;

            var order = new CalmeVo.Cache.Order(stSymbol, account, stStatus, lToralneLind,
                dAvgPrice, stOrderId, tif_code, stopDataDouble, stBuySell,
                orderData, orderInfo);
            // A field that throws or comes back empty is skipped, so one bad extra field does not
            // stop the order being cached.
            foreach (var extraname in FieldValues.Wanted)
            {
                try
                {
                    var value = ComFactoryUtil.OrderRtd.GetOrderFieldData(stOrderId, extraname, 0);
                    if (!string.IsNullOrEmpty(value))
                    {
                        order.SetExtra(extraname, value);
                    }
                }
                catch (COMException)
                {
                }
            }

            // Each order goes into both the global book and its account's book, as in the start-up
            // load.
            Cache.OrderBook.AddItem(order);
            Cache.GetOrderBook(order.Account).AddItem(order);
        }

        /// <summary> Receives order position updates. </summary>
        /// <param name="symbol">symbol</param>
        /// <param name="position">Net Position</param>
        /// <param name="avgPrice">Average Price</param>
        /// <param name="acct">Account Number</param>
        void MyMitaTia_OnNewPositionEx(string symbol, double position, double avgPrice, string acct)
        {
            string extra = ComFactoryUtil.OrderRtd.GetPositionFieldData(acct, symbol, -1, 0);
            // The event gives net position and average price, which fill the two slots that the
            // start-up load fills with long and short.
            var pos = new Position(symbol, position, avgPrice);
            if (extra.Length > 0)
            {
                pos.Extra = extra;
            }
            Cache.GetPositionBook(acct, true).AddItem(pos);
            // Every position is also added under the "All" book, so that book mixes all accounts.
            Cache.GetPositionBook("All", true).AddItem(pos);
        }

        internal bool PermsNotInitialized
        {
            get
            {
                // Reads a permission state of 0 as not yet initialized.
                return ComFactoryUtil.OrderRtd.GetPermState() == 0;
            }
        }
    }    
}

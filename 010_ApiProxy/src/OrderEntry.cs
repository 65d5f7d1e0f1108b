/*
 * Exposes order entry to a COM client: construction takes an API reference, connects an entry book
 * with its status form, and checks the user's permissions on a background thread. Each order send
 * first resolves the symbol through a symbol guide table, then fetches a base code through a live
 * quote table. Each lookup blocks on an event handle that the table callbacks set, and the results
 * come back through shared fields. Order, change and cancel calls then check that the book exists,
 * is connected and the user is permissioned before delegating to the book. Caught exceptions are
 * stored for LastError and rethrown with a prefixed message, while some precondition failures only
 * store the error and return false. TestObject only takes and releases the same API reference.
 */
using System;
using System.Runtime.InteropServices;
using ApiProxy.Entry;
using MitaTia.Api.Domain.Livequote;
using MitaTia.Api.Domain.SymbolGuide;
using System.Collections.Generic;
using System.Threading;
using MitaTia.Api.Perms;

namespace ApiProxy
{
    // Implements the COM interface the client sees.  The client
    // creates us and uses us to send orders to MitaTia
    [ComVisible(true)]
    [Guid("13F5DA2C-4D52-487B-9781-628C038B1121")]
    [ProgId("ApiProxy.OrderEntry")]
    public class OrderEntry
    {
        /// <summary>
        /// Static counter shared by every instance and advanced atomically in GetUniqueTag; because
        /// it starts at 1 and is incremented before use, the first tag carries 2.
        /// </summary>
        static int _n = 1;

        /// <summary>
        /// Null until Connect and reset to null by Disconnect; every order, cancel and query method
        /// tests it before using it.
        /// </summary>
        IEntryBook _book;
        string _lastError;
        StatusFormRunner _gui;
        /// <summary>
        /// Written only by the background permission thread and false until it finishes, so an
        /// order sent right after construction is rejected as not permissioned.
        /// </summary>
        bool _userAuthenticated;
        /// <summary>
        /// Written by the lookup callbacks on the table's thread and read by the sending thread
        /// once the matching event is signalled.
        /// </summary>
        protected string _mimedorSym;
        protected ushort _baseCode;
        protected int? _secType;

        /// <summary>
        /// Lets a derived class replace the book that Connect would otherwise create.
        /// </summary>
        protected IEntryBook Book { set { _book = value; } }

        /// <summary>
        /// Reset before each symbol guide lookup and set by its callbacks; the connect event is set
        /// on both live and dead notifications.
        /// </summary>
        readonly AutoResetEvent _evtGotData = new AutoResetEvent(false);
        readonly AutoResetEvent _evtConnected = new AutoResetEvent(false);

        /// <summary>
        /// Same pair of signals as above, used for the live quote lookup.
        /// </summary>
        readonly AutoResetEvent _evtLiveQuoteGotData = new AutoResetEvent(false);
        readonly AutoResetEvent _evtLiveQuoteConnected = new AutoResetEvent(false);

        readonly Random _rnd = new Random();

        public bool IsReady
        {
            get
            {
                return _book != null && _book.IsReady();
            }
        }

        /// <summary>
        /// Connect runs after AddRef, so a failure in Connect throws from the constructor with the
        /// reference already taken.
        /// </summary>
        public OrderEntry()
        {
            AddRef();
            Connect();

            var thread = new Thread(AuthenticateUserPerms);
            thread.Start();
        }

        public virtual void AddRef()
        {
            // Balanced only by Disconnect(true), which calls ApiContext.DelRef.
            ApiContext.AddRef();
        }

        /***************
            Excel can't access all the data off the object we return,
            so we use this helper function to avoid Excel's errors.
        ***************/
        public string LastError()
        {
            // Returns "" rather than null when the last call succeeded or nothing has failed yet.
            return _lastError ?? "";
        }

        private void Error(string fmt, params object[] args)
        {
            var msg = string.Format(fmt, args);
            _lastError = msg;
            Log.Warn("{0}", msg);
        }

        public virtual bool Connect()
        {
            Log.Info("OrderEntry: Connect called.");

            try
            {
                // The constructor has already connected, so a client's own Connect call returns
                // false unless Disconnect ran in between.
                if(_book == null)
                {
                    _book = new EntryBook();
                    _gui = StatusFormRunner.GetInstance(_book);
                    _lastError = null;
                    return true;
                }
                else
                {
                    Error("Connect: Already Connected");
                    return false;
                }
            }
            catch(Exception ex)
            {
                Error("OrderEntry: Connection failed");
                // Rethrows a plain Exception that carries only the inner message.
                throw new Exception(ex.Message);
            }
        }

        public bool Disconnect(bool cleanup)
        {
            Log.Info("OrderEntry: Disconnect({0}) called.", cleanup);
            // The status form is stopped even when the book is already gone.
            if(_gui != null)
            {
                _gui.Stop();
                _gui = null;
            }
            if(_book != null)
            {
                _book.Dispose();
                _book = null;
                _lastError = null;
                // Only a cleanup disconnect releases the API reference taken in the constructor;
                // without it the reference stays held.
                if(cleanup)
                {
                    ApiContext.DelRef();
                }
                return true;
            }
            else
            {
                Error("Disconnect: Already Disconnected");
                return false;
            }
        }

        // Returns a unique tag
        public string GetUniqueTag()
        {
            // Builds the day of year, whole seconds since midnight, counter and a random 0–999
            // value; e.g. day 45, 3600.25 s, counter 2, random 7 gives
            // "ApiProxy-045-03600-00002-007".
            int n = Interlocked.Increment(ref _n);
            var now = DateTime.Now;
            return string.Format("ApiProxy-{0:000}-{1:00000}-{2:00000}-{3:000}", now.DayOfYear, now.TimeOfDay.TotalSeconds, n, _rnd.Next(1000));
        }


        // Looks up the MitaTia id for a given tag.
        // Returns null if the tag is unknown, and an empty
        // string if the Id is not available yet.
        public string LookupId(string tag)
        {
            // With no book this returns "", the same value the book uses for an id that is not
            // available yet.
            return _book == null ? "" : _book.LookupId(tag);
        }

        public bool SendStagedOrder(string tag,
            string bank,
            string branch,
            string customer,
            string deposit,
            string route,
            string symbol,
            string buyOrSell,
            int volume,
            double price,
            string expiration,
            string fields = "",
            bool isStagedOrder = false)
        {
            try
            {
                // The lookup writes the resolved name into _mimedorSym, which then replaces the
                // caller's symbol for the quote lookup and the submission.
                if (TryBbgLookup(symbol, MitaTia.Api.Application.ToolkitApp.TheApp))
                {
                    symbol = _mimedorSym;
                }
                else
                {
                    // Thrown inside the try, so it reaches the caller wrapped as "SendStagedOrder:
                    // ...".
                    throw new Exception("SendStageOrder: Symbol invalid/lookup failed");
                }

                ushort basecode;
                if (TryLiveQuoteLookup(symbol, MitaTia.Api.Application.ToolkitApp.TheApp))
                {
                    basecode = _baseCode;
                    // Cleared after use so this order's value does not linger in the shared field.
                    _baseCode = 0;
                }
                else
                {
                    // Fallback base code used whenever the quote lookup fails, times out or finds
                    // no ask.
                    basecode = 110;
                    Log.Info("SendStagedOrder : Price has been set using default basecode");
                }

                Log.Info("OrderEntry: SendStagedOrder {0} {1} {2} {3} at {4}. (Fields: {5})", tag, buyOrSell, volume, symbol, price, fields);
                // Both lookups run before these book checks, so a caller without a connected book
                // still waits on the lookup tables before getting this error.
                if (_book == null)
                {
                    throw new Exception("SendStageOrder: Connect not called");
                }
                if (!_book.Connected)
                {
                    throw new Exception("SendStageOrder: Not connected to server");
                }

                if (!_userAuthenticated)
                {
                    throw new Exception("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT");
                }

                // _secType comes from the same symbol guide record that supplied the display name;
                // isStagedOrder is passed through unchanged.
                _book.Submit(tag, bank, branch, customer, deposit, route, symbol, _secType.Value, buyOrSell, volume, price, basecode, expiration, fields, isStagedOrder);
                _lastError = null;
                return true;
            }
            catch (Exception ex)
            {
                // The message is stored for LastError and also rethrown, so a COM caller sees
                // both.
                Error("SendStagedOrder: " + ex.Message);
                throw new Exception("SendStagedOrder: " + ex.Message);
            }
        }

        public bool SendOrder(string tag,
                              string bank,
                              string branch,
                              string customer,
                              string deposit,
                              string route,
                              string symbol,
                              string buyOrSell,
                              int volume,
                              double price,
                              string expiration,
                              string fields = "")
        {
            try
            {
                if (TryBbgLookup(symbol, MitaTia.Api.Application.ToolkitApp.TheApp))
                {
                    symbol = _mimedorSym;
                }
                else
                {
                    throw new Exception("SendOrder: Symbol invalid/lookup failed");
                }

                ushort basecode;
                if (TryLiveQuoteLookup(symbol, MitaTia.Api.Application.ToolkitApp.TheApp))
                {
                    basecode = _baseCode;
                    _baseCode = 0;
                }
                else
                {
                    basecode = 110;
                    Log.Info("SendOrder : Price has been set using default basecode");
                }

                Log.Info("OrderEntry: SendOrder {0} {1} {2} {3} at {4}. (Fields: {5})", tag, buyOrSell, volume, symbol, price, fields);
                if (_book == null)
                {
                    throw new Exception("SendOrder: Connect not called");
                }
                if (!_book.Connected)
                {
                    throw new Exception("SendOrder: Not connected to server");
                }

                if (!_userAuthenticated)
                {
                    throw new Exception("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT");
                }

                // Same flow as SendStagedOrder, except the staged flag is always false.
                _book.Submit(tag, bank, branch, customer, deposit, route, symbol, _secType.Value, buyOrSell, volume, price, basecode, expiration, fields, false);
                _lastError = null;
                return true;
            }
            catch (Exception ex)
            {
                Error("SendOrder: " + ex.Message);
                throw new Exception("SendOrder: " + ex.Message);
            }
        }

        /// <summary>
        /// Blocks the caller for up to 3 seconds waiting for the table to connect and 1 second
        /// waiting for data. Returns true only when a display name was found; this sets _mimedorSym and
        /// _secType as side effects.
        /// </summary>
        protected virtual bool TryBbgLookup(string bbg, MitaTia.Api.Application.ToolkitApp app)
        {
            // Thrown before any table is created; the send methods catch it and wrap it.
            if(string.IsNullOrEmpty(bbg))
            {
                Log.Info("TryBbgLookup: No Symbol passed");
                throw new Exception("TryBbgLookup: No Symbol passed");
            }

            Log.Info("Attempting reverse lookup bbg -> mimedor");
            // The using block disposes the table on every return path, including the timeouts.
            using(var table = new SymbolGuideTable(app))
            {
                table.OnSymbolGuide += table_OnReverseLookupData;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;

                // Both events are reset before Start so that a signal left from an earlier lookup
                // cannot end these waits early.
                _evtConnected.Reset();
                _evtGotData.Reset();
                table.Start();

                // A dead notification also ends this wait; the table is then still asked for data,
                // and the one-second data wait decides the result.
                if(_evtConnected.WaitOne(TimeSpan.FromSeconds(3)))
                {
                    table.WantData(
                        table.TqlForSymbolDataFromBbg(bbg), true, false);
                    // If no data arrives within the second, control falls through to the timed-out
                    // log and false.
                    if(_evtGotData.WaitOne(TimeSpan.FromSeconds(1)))
                    {
                        // Empty here means the callback received records but none had a display
                        // name.
                        if(string.IsNullOrEmpty(_mimedorSym))
                        {
                            Log.Warn("Symbol not found... rejecting order");
                            return false;
                        }
                        return true;
                    }
                }
                
                Log.Warn("Connection timed out.. rejecting order");

                return false;
            }
        }

        /// <summary>
        /// Dead and live both release the connect wait.
        /// </summary>
        void table_OnDead(object sender, EventArgs e)
        {
            _evtConnected.Set();
        }

        void table_OnLive(object sender, EventArgs e)
        {
            _evtConnected.Set();
        }

        /// <summary>
        /// Returns the full MIMEDOR symbol name of a BBG symbol.
        /// </summary>
        void table_OnReverseLookupData(object sender, MitaTia.Api.Domain.DataEventArgs<MitaTia.Api.Domain.SymbolGuide.SymbolGuideRecord> e)
        {
            // Cleared first, so a reply with no display name leaves _mimedorSym null and the lookup
            // reports failure.
            _mimedorSym = null;
            // The first record with a non-null display name wins; _secType is left unchanged when
            // no record has a name.
            foreach(SymbolGuideRecord tr in e)
            {
                if(tr.DispName != null)
                {
                    _mimedorSym = tr.DispName;
                    _secType = tr.Styp;
                    break;
                }
            }
            // Signalled after the fields are written so the waiting thread reads the final values.
            _evtGotData.Set();
        }

        /// <summary>
        /// Same pattern as TryBbgLookup, with three seconds to connect and two seconds for data;
        /// the result arrives through _baseCode.
        /// </summary>
        protected virtual bool TryLiveQuoteLookup(string symbol, MitaTia.Api.Application.ToolkitApp app)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                Log.Info("TryLiveQuoteLookup: No Symbol passed");
                throw new Exception("TryLiveQuoteLookup: No Symbol passed");
            }

            Log.Info("Attempting to fetch LiveQuote");
            using (var table = new LiveQuoteTable(app, null, "TA_SRV"))
            {
                table.OnData += table_OnLiveQuoteLookupData;
                table.OnLive += table_OnLiveQuoteLive;
                table.OnDead += table_OnLiveQuoteDead;

                _evtLiveQuoteConnected.Reset();
                _evtLiveQuoteGotData.Reset();
                table.Start();

                if (_evtLiveQuoteConnected.WaitOne(TimeSpan.FromSeconds(3)))
                {
                    table.WantData(table.TqlForBidAskTrade(symbol), true, false);
                    if (_evtLiveQuoteGotData.WaitOne(TimeSpan.FromSeconds(2)))
                    {
                        // Zero means the callback found no record with an ask value.
                        if (_baseCode == 0)
                        {
                            Log.Warn("LiveQuoteLookup unsuccessful, defaulting price to mills");
                            return false;
                        }
                        return true;
                    }
                }

                Log.Warn("LiveQuoteLookup - Connection timed out..");

                return false;
            }
        }

        void table_OnLiveQuoteLookupData(object sender, MitaTia.Api.Domain.DataEventArgs<MitaTia.Api.Domain.Livequote.LivequoteRecord> e)
        {
            // Cleared first so a reply with no ask leaves zero, which the lookup treats as
            // failure.
            _baseCode = 0;
            foreach (LivequoteRecord tr in e)
            {
                if (tr.Ask.HasValue)
                {
                    // Only the first record with an ask supplies the base code, narrowed to
                    // ushort.
                    _baseCode = (ushort) tr.Ask.Value.BaseCode;
                    break;
                }
            }
            _evtLiveQuoteGotData.Set();
        }

        void table_OnLiveQuoteDead(object sender, EventArgs e)
        {
            _evtLiveQuoteConnected.Set();
        }

        void table_OnLiveQuoteLive(object sender, EventArgs e)
        {
            _evtLiveQuoteConnected.Set();
        }


        /// <summary>
        /// A missing or disconnected book only stores an error and returns false, but a missing
        /// permission throws, and the catch records and rethrows it.
        /// </summary>
        public bool ChangeOrderEx(string tag, string id, string fields)
        {
            Log.Info("OrderEntry: ChangeOrder tag={0}, id={1}. (Fields: {2})", tag, id, fields);
            try
            {
                if(_book == null)
                {
                    Error("ChangeOrder: Connect not called");
                    return false;
                }
                if(!_book.Connected)
                {
                    Error("ChangeOrder: Not connected to server");
                    return false;
                }
                if(!_userAuthenticated)
                {
                    throw new Exception("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT");
                }
                _book.Change(tag, id, fields);
                _lastError = null;
                return true;
            }
            catch(Exception ex)
            {
                Error("ChangeOrder: " + ex.Message);
                throw new Exception("ChangeOrder: " + ex.Message);
            }
        }

        public bool ChangeOrder(string tag, string fields)
        {
            // Passes an empty id, leaving the tag to identify the order.
            return ChangeOrderEx(tag, "", fields);
        }

        public bool CancelOrderEx(string tag, string id)
        {
            Log.Info("OrderEntry: CancelOrder tag={0}, id={1}.", tag, id);
            try
            {
                if(_book == null)
                {
                    // Unlike ChangeOrderEx, these precondition failures throw and are rethrown
                    // with the "CancelOrder: " prefix.
                    throw new Exception("CancelOrder: Connect not called");
                }
                if(!_book.Connected)
                {
                    throw new Exception("CancelOrder: Not connected to server");
                }
                if(!_userAuthenticated)
                {
                    throw new Exception("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT");
                }
                _book.Cancel(tag, id);
                _lastError = null;
                return true;
            }
            catch(Exception ex)
            {
                Error("CancelOrder: " + ex.Message);
                throw new Exception("CancelOrder: " + ex.Message);
            }
        }


        public bool CancelOrder(string tag)
        {
            // Passes an empty id, leaving the tag to identify the order.
            return CancelOrderEx(tag, "");
        }


        string FixStringNull(string input)
        {
            // Maps null to "" and trims other strings; e.g. " Buy " becomes "Buy".
            return input == null ? "" : input.Trim();
        }

        public bool AccountCancelAll(string Bank, string Branch, string Customer, string Deposit, string Symbol, string BuyOrSell)
        {
            string bank = FixStringNull(Bank);
            string branch = FixStringNull(Branch);
            string customer = FixStringNull(Customer);
            string deposit = FixStringNull(Deposit);
            string symbol = FixStringNull(Symbol);
            string buyOrSell = FixStringNull(BuyOrSell);

            Log.Info("OrderEntry: AccountCancelAll(" + bank + ", " + branch + ", " + customer + ", " + deposit + ", " +
                     symbol + ", " + buyOrSell + ")");
            try
            {
                if (_book == null)
                {
                    Error("AccountCancelAll: Connect not called");
                    return false;
                }
                if (!_book.Connected)
                {
                    Error("AccountCancelAll: Not connected to server");
                    return false;
                }
                // An empty side passes this check; otherwise the comparison is case-insensitive,
                // so "BUY" and "sell" pass and "b" fails.
                if (!string.IsNullOrEmpty(buyOrSell) && buyOrSell.ToLower() != "buy" && buyOrSell.ToLower() != "sell")
                {
                    Error("AccountCancelAll: Invalid BuySell Value:" + buyOrSell);
                    return false;
                }
                if (!_userAuthenticated)
                {
                    throw new Exception("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT");
                }
                // Receives the trimmed, null-free values computed above.
                _book.CancelAll(bank, branch, customer, deposit, symbol, buyOrSell);
                _lastError = null;
                return true;
            }
            catch (Exception ex)
            {
                Error("AccountCancelAll: " + ex.Message);
                throw new Exception("AccountCancelAll: " + ex.Message);
            }
        }

        /// <summary>
        /// Requires only an existing, connected book; the permission flag is not consulted here.
        /// </summary>
        public bool APIProxyRequestPastOrderEvents(int nSecondsBack)
        {
            Log.Info("ApiProxy.OrderEntry: RequestPastOrderEvents(" + nSecondsBack + ")");
            try
            {
                if(_book == null)
                {
                    Error("RequestPastOrderEvents: Connect not called");
                    return false;
                }
                if(!_book.Connected)
                {
                    Error("RequestPastOrderEvents: Not connected to server");
                    return false;
                }

                _book.RequestPastOrderEvents(nSecondsBack);
                _lastError = null;
                return true;
            }
            catch (Exception ex)
            {
                Error("OrderEntry: " + ex.Message);
                throw new Exception("OrderEntry: " + ex.Message);
            }
        }


        /// <summary>
        /// Cancels through the book with no account filter, under the same checks as
        /// AccountCancelAll.
        /// </summary>
        public bool CancelAll()
        {
            Log.Info("OrderEntry: CancelAll");
            try
            {
                if(_book == null)
                {
                    Error("CancelAll: Connect not called");
                    return false;
                }
                if(!_book.Connected)
                {
                    Error("CancelAll: Not connected to server");
                    return false;
                }
                if(!_userAuthenticated)
                {
                    throw new Exception("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT");
                }
                _book.CancelAll();
                _lastError = null;
                return true;
            }
            catch(Exception ex)
            {
                Error("CancelAll: " + ex.Message);
                throw new Exception("CancelAll: " + ex.Message);
            }
        }

        /// <summary>
        /// Joins the account names with a newline after each one, including the last; e.g.
        /// ["A","B"] gives "A\nB\n". Without a book, or with a null or empty list, it returns "".
        /// </summary>
        public string GetAccounts()
        {
            var tmpList = new List<string>();

            var retval = string.Empty;
            try
            {
                if(_book != null)
                {
                    tmpList = _book.GetAccounts();

                    if(tmpList != null && tmpList.Count > 0)
                    {
                        var sb = new System.Text.StringBuilder();
                        foreach(var tmp in tmpList)
                        {
                            sb.Append(tmp);
                            sb.Append("\n");
                        }
                        retval = sb.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Error("GetAccounts: " + ex.Message);
                throw new Exception("GetAccounts: " + ex.Message);
            }
            return retval;
        }

        /// <summary>
        /// Both the MITATIA/ORDERENTRYSCRIPTING and MITATIAFOREXCEL/PERMIT permissions must
        /// contain "YES". Any exception leaves the user unauthenticated.
        /// </summary>
        void AuthenticateUserPerms()
        {
            try
            {
                // Returns as soon as the first permission lacks "YES", so the second permission is
                // not fetched.
                List<string> perm = GetAppPerm("MITATIA", "ORDERENTRYSCRIPTING");
                if (perm == null || !perm.Contains("YES"))
                {
                    Log.Info("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING");
                    _userAuthenticated = false;
                    return;
                }

                perm = GetAppPerm("MITATIAFOREXCEL", "PERMIT");
                if (perm == null || !perm.Contains("YES"))
                {
                    Log.Info("Not Permissioned: Missing MITATIAFOREXCEL/PERMIT");
                    _userAuthenticated = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Info("Encountered an Exception " + ex.Message);
                _userAuthenticated = false;
                return;
            }

            // Reached only when both lists contain "YES".
            _userAuthenticated = true;
        }

        /// <summary>
        /// Virtual so a derived class can supply permission lists without the toolkit.
        /// </summary>
        protected virtual List<string> GetAppPerm(string app, string module)
        {
            return ToolkitPerms.GetAppPerm(app, module);
        }

        protected virtual void Start()
        {
            ToolkitPerms.Start();
        }
    }


    /// <summary>
    /// Start takes an API reference and Stop releases it; Dispose calls Stop, so each Start should
    /// be matched by one Stop or Dispose.
    /// </summary>
    [ComVisible(true)]
    public class TestObject : IDisposable
    {
        public TestObject()
        {
        }
        public void Dispose()
        {
            Stop();
        }
        public int ReturnArgument(int value)
        {
            return value;
        }
        public void Start()
        {
            ApiContext.AddRef();
        }
        public void Stop()
        {
            ApiContext.DelRef();
        }
    }
}

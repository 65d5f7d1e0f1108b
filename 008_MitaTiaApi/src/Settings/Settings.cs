/*
 * Holds one process-wide set of default order values and their choice lists. The values are read
 * through a static ConfigSection built with "ApiTestSettings" and "api.ini", and written back
 * through the same object. The private constructor reads each single default and each
 * comma-separated list. load_list merges every list with built-in entries and the matching
 * defaults, and the two buy/sell codes are forced into an accepted range. Callers then use
 * Instance. List properties hand out the live lists, and each string default setter also adds its
 * value to the matching list, so a default stays among the choices. WriteToFile sends every value
 * back under the key it was read from, and both Dispose and the finalizer call it.
 */
using MitaTia.Api.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MitaTia.Api.Settings
{
    /// <summary>
    /// Provides the Settings type.
    /// </summary>
    public class Settings : System.IDisposable
    {
        #region Data Members (17) 

        /// <summary>
        /// Single defaults for the order fields. Each is filled in the constructor from the key
        /// named like the field in upper case without the underscore, and WriteToFile writes it
        /// back under that key.
        /// </summary>
        string _default_account;
        string _default_route1;
        string _default_route2;
        string _default_symbol1;
        string _default_symbol2;
        string _default_currency1;
        string _default_currency2;
        string _default_neutral_account;
        string _default_price_type;
        string _default_expiration1;
        string _default_expiration2;
        string _default_exchange1;
        string _default_exchange2;
        string _default_oms_manager;
        string _default_oms_trader;
        string _default_custodian;
        string _default_user_strategy;
        string _default_reason_code;

        /// <summary>
        /// Numeric defaults parsed in the constructor. Text that does not parse makes the
        /// constructor throw.
        /// </summary>
        int _default_volume1;
        int _default_volume2;
        double _default_price;

        /// <summary>
        /// The only buy/sell code outside 0 to 9 that the constructor keeps. It is exposed through
        /// buy_to_cover_value.
        /// </summary>
        const int _buy_to_cover = 999;

        /// <summary>
        /// Must stay declared before _instance. Static initializers run in textual order, so the
        /// constructor that _instance triggers finds _cfg already built. In the reverse order,
        /// every GetValue in the constructor would hit a null reference.
        /// </summary>
        private static ConfigSection _cfg = new ConfigSection("ApiTestSettings", "api.ini");
        /// <summary>
        /// Built when the type is initialised, so all config reads happen once, before the first
        /// use of Instance. An exception in the constructor, such as a malformed number, reaches
        /// callers as a TypeInitializationException.
        /// </summary>
        private static Settings _instance = new Settings();

        private bool IsDisposed;
        /// <summary>
        /// Kept in config as an integer. Any value above 0 reads as true, and WriteToFile writes
        /// back 1 or 0.
        /// </summary>
        private bool _claim_required;

        #endregion Data Members 

        #region Constructors (2) 

        /// <summary>
        /// Runs after the field initializers further down. Every list is therefore an empty List by
        /// the time load_list merges into it, and the buy/sell fields start at 1 and 3 before the
        /// config replaces them.
        /// </summary>
        private Settings()
        {
            _default_neutral_account = _cfg.GetValue("DEFAULT_NEUTRAL_ACCOUNT", "");
            // int.Parse throws on text that is not a whole number, so a malformed DEFAULT_VOLUME1
            // stops construction of the instance.
            _default_volume1 = int.Parse(_cfg.GetValue("DEFAULT_VOLUME1", "1250"));
            _default_volume2 = int.Parse(_cfg.GetValue("DEFAULT_VOLUME2", "1250"));
            // The fallback is formatted with the current culture and parsed with the same culture,
            // so it round-trips. WriteToFile also formats _default_price with the current culture.
            _default_price = double.Parse(_cfg.GetValue("DEFAULT_PRICE", (15.50).ToString()));

            // The codes are range-checked just below. A value outside 0 to 9 other than
            // buy_to_cover_value falls back: BUY_SELL1=12 becomes 1, while 999 is kept.
            _buy_sell1 = int.Parse(_cfg.GetValue("BUY_SELL1", "1"));
            _buy_sell2 = int.Parse(_cfg.GetValue("BUY_SELL2", "3"));

            // Handle special case of undefined CPP sell code
            if (_buy_sell1 < 0 || _buy_sell1 > 9)
                if (_buy_sell1 != buy_to_cover_value)
                    _buy_sell1 = 1;

            // An out-of-range second code is chosen from the first one: it becomes 3 when the
            // first is 1, 5 or buy_to_cover_value, and 1 otherwise. So BUY_SELL1=1 with
            // BUY_SELL2=42 gives 3, and BUY_SELL1=2 with BUY_SELL2=-1 gives 1. This runs after
            // _buy_sell1 is normalised, so a first code of 42 already counts as 1 here.
            if (_buy_sell2 < 0 || _buy_sell2 > 9)
                if (_buy_sell2 != buy_to_cover_value)
                    _buy_sell2 = (_buy_sell1 == 1 || _buy_sell1 == 5 || _buy_sell1 == buy_to_cover_value) ?
                        3 : 1;

            // CLAIM_REQUIRED must also be an integer. Values such as 2 or 5 mean true, and zero or
            // negatives mean false.
            _claim_required = 0 < int.Parse(_cfg.GetValue("CLAIM_REQUIRED", "0")) ? true : false;

            // String defaults are taken as read, with no check against the lists. The load_list
            // calls below fold them into those lists.
            _default_account = _cfg.GetValue("DEFAULT_ACCOUNT", "");
            _default_exchange1 = _cfg.GetValue("DEFAULT_EXCHANGE1", "NAS");
            _default_exchange2 = _cfg.GetValue("DEFAULT_EXCHANGE2", "NAS");
            _default_route1 = _cfg.GetValue("DEFAULT_ROUTE1", "DEMO");
            _default_route2 = _cfg.GetValue("DEFAULT_ROUTE2", "DEMO");
            _default_symbol1 = _cfg.GetValue("DEFAULT_SYMBOL1", "AAL");
            _default_symbol2 = _cfg.GetValue("DEFAULT_SYMBOL2", "MSFT");
            _default_currency1 = _cfg.GetValue("DEFAULT_CURRENCY1", "USD");
            _default_currency2 = _cfg.GetValue("DEFAULT_CURRENCY2", "USD");
            _default_price_type = _cfg.GetValue("DEFAULT_PRICE_TYPE", "MKT");
            _default_expiration1 = _cfg.GetValue("DEFAULT_EXPIRATION1", "DAY");
            _default_expiration2 = _cfg.GetValue("DEFAULT_EXPIRATION2", "DAY");

            _default_oms_manager = _cfg.GetValue("DEFAULT_OMS_MANAGER", "");
            _default_oms_trader = _cfg.GetValue("DEFAULT_OMS_TRADER", "");
            _default_reason_code = _cfg.GetValue("DEFAULT_REASON_CODE", "");
            _default_user_strategy = _cfg.GetValue("DEFAULT_USER_STRATEGY", "");
            _default_custodian = _cfg.GetValue("DEFAULT_CUSTODIAN", "");

            // Exchanges get no default through load_list. Both default exchanges are appended
            // afterwards, and only when absent, so DEFAULT_EXCHANGE1=XYZ leaves the sorted entries
            // followed by XYZ at the end.
            load_list(ref _exchanges, "EXCHANGES", "NAS,NYS,LSE,OPR,TOR,CME,AUS,DSE,ETR,EUR,LIF,LME,MAD,OSL,PAR", "");
            // Goes through the exchanges property, whose getter returns the _exchanges object that
            // load_list has just replaced.
            if (_default_exchange1.Length > 0) if (!exchanges.Contains(_default_exchange1)) exchanges.Add(_default_exchange1);
            if (_default_exchange2.Length > 0) if (!exchanges.Contains(_default_exchange2)) exchanges.Add(_default_exchange2);

            load_list(ref _price_types, "PRICE_TYPES", "LMT,MKT", _default_price_type);
            // Only the first expiration is merged and sorted here. The second is appended unsorted
            // on the next line if missing.
            load_list(ref _expirations, "EXPIRATIONS", "DAY,GTC,CLO,NOW,FOK,OPG", _default_expiration1);
            if (_default_expiration2.Length > 0) if (!expirations.Contains(_default_expiration2)) expirations.Add(_default_expiration2);

            // Called twice on the same list. The second call re-reads CURRENCIES and the
            // built-ins, adds the second default and merges what the first call built, so
            // _currencies ends as the sorted union holding both defaults.
            load_list(ref _currencies, "CURRENCIES", "USD,EUR", _default_currency1);
            load_list(ref _currencies, "CURRENCIES", "USD,EUR", _default_currency2);

            // A blank source still adds one empty entry, because splitting an empty string gives
            // one empty element. With ACCOUNTS and DEFAULT_ACCOUNT both blank, _accounts ends as a
            // single empty string.
            load_list(ref _accounts, "ACCOUNTS", "", _default_account);
            load_list(ref _neutral_accounts, "NEUTRAL_ACCOUNTS", "", _default_neutral_account);

            // Same two-pass merge as for currencies, so both route defaults land in the one shared
            // _routes list. The symbol calls below work the same way.
            load_list(ref _routes, "ROUTES", "DEMO", _default_route1);
            load_list(ref _routes, "ROUTES", "DEMO", _default_route2);

            load_list(ref _symbols, "SYMBOLS", "AAL,IBM,MSFT,LULU,C", _default_symbol1);
            load_list(ref _symbols, "SYMBOLS", "AAL,IBM,MSFT,LULU,C", _default_symbol2);

            load_list(ref _oms_managers, "OMS_MANAGERS", "", _default_oms_manager);
            load_list(ref _oms_traders, "OMS_TRADERS", "", _default_oms_trader);
            load_list(ref _custodians, "CUSTODIANS", "", _default_custodian);
            load_list(ref _user_strategies, "USER_STRATEGIES", "", _default_user_strategy);
            load_list(ref _reason_codes, "REASON_CODES", "", _default_reason_code);
        }

        /// <summary>
        /// Rebuilds list from four sources: the comma-split config value under sKey, the
        /// comma-split sInitialList, sDef when non-empty, and what list already held. List is
        /// passed by ref, so the field itself receives the new object. The result is de-duplicated
        /// and sorted with the default string comparer, so source order does not matter. For
        /// example, SYMBOLS=IBM,TSLA with default AAL gives AAL, C, IBM, LULU, MSFT, TSLA.
        /// </summary>
        void load_list(ref List<string> list, string sKey, string sInitialList, string sDef)
        {
            // Split returns at least one element, so the Count tests below always pass for temp
            // and added. An empty value or a trailing comma contributes an empty string entry.
            List<string> temp = _cfg.GetValue(sKey, "").Split(',').ToList();
            List<string> added = sInitialList.Split(',').ToList();

            if (added.Count > 0) temp.AddRange(added);
            if (sDef.Length > 0) temp.Add(sDef);
            // Merging the old contents is what lets a second call on the same list keep what the
            // first call built.
            if (list.Count > 0) temp.AddRange(list);

            // Empties the old list object before the ref parameter is pointed at the new one, so
            // any other holder of the old object sees it emptied.
            list.Clear();

            if (temp.Count > 0)
            {
                list = temp.Distinct().ToList();
                list.Sort();
            }
        }

        /// <summary>
        /// Choice lists behind the list properties. Their initializers run before the constructor
        /// body, so load_list never receives a null list.
        /// </summary>
        List<string> _neutral_accounts = new List<string>();
        List<string> _accounts = new List<string>();
        List<string> _routes = new List<string>();
        List<string> _symbols = new List<string>();
        List<string> _currencies = new List<string>();
        List<string> _price_types = new List<string>();
        List<string> _expirations = new List<string>();
        List<string> _oms_managers = new List<string>();
        List<string> _oms_traders = new List<string>();
        List<string> _custodians = new List<string>();
        List<string> _user_strategies = new List<string>();
        List<string> _reason_codes = new List<string>();
        List<string> _exchanges = new List<string>();

        /// <summary>
        /// Starting values that the constructor overwrites from BUY_SELL1 and BUY_SELL2.
        /// </summary>
        int _buy_sell1 = 1;
        int _buy_sell2 = 3;

        /// <summary>
        /// Finalization also writes the settings out, because Dispose(bool) does the same work for
        /// both arguments.
        /// </summary>
        ~Settings()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }
        #endregion Constructors 

        #region Delegates and Events (0) 

        // No delegates or events

        #endregion Delegates and Events 

        #region Methods (3) 

        // Public Methods (2) 

        /// <summary>
        /// Provides the Dispose method.
        /// </summary>
        public void Dispose()
        {
            // GC.SuppressFinalize is not called here, so the finalizer still runs later and writes
            // the values a second time.
            Dispose(true);
        }

        /// <summary>
        /// Provides the WriteToFile method.
        /// </summary>
        public void WriteToFile()
        {
            // Each list is joined after Distinct, which drops duplicates added through the
            // AddRange setters. An empty entry is kept and shows as a leading comma: "", EUR, USD
            // is written as ",EUR,USD". The next load splits that back into the same entries.
            _cfg.SetValue("CURRENCIES", string.Join(",", _currencies.Distinct().ToArray()));
            _cfg.SetValue("DEFAULT_CURRENCY1", _default_currency1);
            _cfg.SetValue("DEFAULT_CURRENCY2", _default_currency2);

            _cfg.SetValue("ACCOUNTS", string.Join(",", _accounts.Distinct().ToArray()));
            _cfg.SetValue("DEFAULT_ACCOUNT", _default_account);

            _cfg.SetValue("NEUTRAL_ACCOUNTS", string.Join(",", _neutral_accounts.Distinct().ToArray()));
            _cfg.SetValue("DEFAULT_NEUTRAL_ACCOUNT", _default_neutral_account);

            _cfg.SetValue("DEFAULT_ROUTE1", _default_route1);
            _cfg.SetValue("DEFAULT_ROUTE2", _default_route2);

            _cfg.SetValue("BUY_SELL1", _buy_sell1.ToString());
            _cfg.SetValue("BUY_SELL2", _buy_sell2.ToString());

            // Written as 1 or 0, which the constructor reads back as true for any value above 0.
            _cfg.SetValue("CLAIM_REQUIRED", _claim_required ? "1" : "0");

            _cfg.SetValue("ROUTES", string.Join(",", _routes.Distinct().ToArray()));
            _cfg.SetValue("SYMBOLS", string.Join(",", _symbols.Distinct().ToArray()));
            _cfg.SetValue("OMS_MANAGERS", string.Join(",", _oms_managers.Distinct().ToArray()));
            _cfg.SetValue("OMS_TRADERS", string.Join(",", _oms_traders.Distinct().ToArray()));
            _cfg.SetValue("CUSTODIANS", string.Join(",", _custodians.Distinct().ToArray()));
            _cfg.SetValue("USER_STRATEGIES", string.Join(",", _user_strategies.Distinct().ToArray()));
            _cfg.SetValue("REASON_CODES", string.Join(",", _reason_codes.Distinct().ToArray()));
            // Every key the constructor reads is written under the same name. Reading after
            // writing restores the same values, with the lists coming back sorted.
            _cfg.SetValue("EXCHANGES", string.Join(",", _exchanges.Distinct().ToArray()));

            _cfg.SetValue("DEFAULT_EXCHANGE1", _default_exchange1);
            _cfg.SetValue("DEFAULT_EXCHANGE2", _default_exchange2);
            _cfg.SetValue("DEFAULT_OMS_MANAGER", _default_oms_manager);
            _cfg.SetValue("DEFAULT_OMS_TRADER", _default_oms_trader);
            _cfg.SetValue("DEFAULT_REASON_CODE", _default_reason_code);
            _cfg.SetValue("DEFAULT_USER_STRATEGY", _default_user_strategy);
            _cfg.SetValue("DEFAULT_CUSTODIAN", _default_custodian);
            _cfg.SetValue("DEFAULT_SYMBOL1", _default_symbol1);
            _cfg.SetValue("DEFAULT_SYMBOL2", _default_symbol2);

            _cfg.SetValue("EXPIRATIONS", string.Join(",", _expirations.Distinct().ToArray()));
            _cfg.SetValue("DEFAULT_EXPIRATION1", _default_expiration1);
            _cfg.SetValue("DEFAULT_EXPIRATION2", _default_expiration2);

            _cfg.SetValue("PRICE_TYPES", string.Join(",", _price_types.Distinct().ToArray()));
            _cfg.SetValue("DEFAULT_PRICE_TYPE", _default_price_type);

            _cfg.SetValue("DEFAULT_VOLUME1", _default_volume1.ToString());
            _cfg.SetValue("DEFAULT_VOLUME2", _default_volume2.ToString());
            // double ToString uses the current culture, matching the double.Parse in the
            // constructor.
            _cfg.SetValue("DEFAULT_PRICE", _default_price.ToString());
        }

        // Protected Methods (1) 

        protected void Dispose(bool bDisposing)
        {
            // Runs for both true and false, so each dispose and each finalization writes the
            // current values through _cfg. Nothing else is released here.
            WriteToFile();

            IsDisposed = true;
        }

        #endregion Methods 

        #region Properties (34) 

        /// <summary>
        /// The single shared object built by the static initializer. The constructor is private, so
        /// every reader and writer of these settings works on this instance and its lists.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// List getters return the live list, so edits made by callers show up in WriteToFile.
        /// Setters append with AddRange instead of replacing: assigning A, B to a list holding A
        /// leaves A, A, B until Distinct runs on write. A null value makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public List<string> oms_managers
        {
            get
            {
                return _oms_managers;
            }

            set
            {
                // Appended items stay after the sorted entries until the next construction sorts
                // the list again.
                _oms_managers.AddRange(value);
            }
        }

        public List<string> exchanges
        {
            get
            {
                return _exchanges;
            }
            set
            {
                _exchanges.AddRange(value);
            }
        }

        public List<string> oms_traders
        {
            get
            {
                return _oms_traders;
            }
            set
            {
                _oms_traders.AddRange(value);
            }
        }

        public List<string> custodians
        {
            get
            {
                return _custodians;
            }
            set
            {
                _custodians.AddRange(value);
            }
        }

        public List<string> user_strategies
        {
            get
            {
                return _user_strategies;
            }
            set
            {
                _user_strategies.AddRange(value);
            }
        }

        public List<string> reason_codes
        {
            get
            {
                return _reason_codes;
            }
            set
            {
                _reason_codes.AddRange(value);
            }
        }

        public List<string> accounts
        {
            get
            {
                return _accounts;
            }

            set
            {
                _accounts.AddRange(value);
            }
        }

        public List<string> currencies
        {
            get
            {
                return _currencies;
            }

            set
            {
                _currencies.AddRange(value);
            }
        }

        public List<string> neutral_accounts
        {
            get
            {
                return _neutral_accounts;
            }

            set
            {
                _neutral_accounts.AddRange(value);
            }
        }

        public List<string> routes
        {
            get
            {
                return _routes;
            }

            set
            {
                _routes.AddRange(value);
            }
        }

        /// <summary>
        /// Numeric and flag settings have no companion list and no validation. The value is stored
        /// as given and written out by WriteToFile.
        /// </summary>
        public double default_price
        {
            get
            {
                return _default_price;
            }

            set
            {
                _default_price = value;
            }
        }

        public List<string> price_types
        {
            get
            {
                return _price_types;
            }

            set
            {
                _price_types.AddRange(value);
            }
        }

        public List<string> expirations
        {
            get
            {
                return _expirations;
            }

            set
            {
                _expirations.AddRange(value);
            }
        }

        public List<string> symbols
        {
            get
            {
                return _symbols;
            }

            set
            {
                _symbols.AddRange(value);
            }
        }

        /// <summary>
        /// String default setters keep each default inside its list. A value not already present is
        /// appended, unsorted, before it is stored. Setting XYZ here adds XYZ to exchanges, so
        /// WriteToFile writes it in both EXCHANGES and DEFAULT_EXCHANGE1.
        /// </summary>
        public string default_exchange1
        {
            get
            {
                return _default_exchange1;
            }
            set
            {
                if (!_exchanges.Contains(value))
                    _exchanges.Add(value);

                _default_exchange1 = value;
            }
        }

        /// <summary>
        /// Shares _exchanges with default_exchange1, so either setter can add to the same list.
        /// </summary>
        public string default_exchange2
        {
            get
            {
                return _default_exchange2;
            }
            set
            {
                if (!_exchanges.Contains(value))
                    _exchanges.Add(value);

                _default_exchange2 = value;
            }
        }

        public string default_custodian
        {
            get
            {
                return _default_custodian;
            }
            set
            {
                if (!_custodians.Contains(value))
                    _custodians.Add(value);

                _default_custodian = value;
            }
        }

        public string default_user_strategy
        {
            get
            {
                return _default_user_strategy;
            }
            set
            {
                if (!_user_strategies.Contains(value))
                    _user_strategies.Add(value);

                _default_user_strategy = value;
            }
        }

        public string default_reason_code
        {
            get
            {
                return _default_reason_code;
            }
            set
            {
                if (!_reason_codes.Contains(value))
                    _reason_codes.Add(value);

                _default_reason_code = value;
            }
        }

        public string default_oms_trader
        {
            get
            {
                return _default_oms_trader;
            }
            set
            {
                if (!_oms_traders.Contains(value))
                    _oms_traders.Add(value);

                _default_oms_trader = value;
            }
        }

        /// <summary>
        /// The constant the constructor lets through its 0 to 9 check for BUY_SELL1 and BUY_SELL2.
        /// As the first code, it also makes an out-of-range second code become 3.
        /// </summary>
        public int buy_to_cover_value
        {
            get
            {
                return _buy_to_cover;
            }
        }

        public string buy_to_cover_string
        {
            get
            {
                return "BUYTOCOVER";
            }
        }

        public string default_oms_manager
        {
            get
            {
                return _default_oms_manager;
            }
            set
            {
                if (!_oms_managers.Contains(value))
                    _oms_managers.Add(value);

                _default_oms_manager = value;
            }
        }

        public int default_volume1
        {
            get
            {
                return _default_volume1;
            }
            set
            {
                _default_volume1 = value;
            }
        }

        public int default_volume2
        {
            get
            {
                return _default_volume2;
            }
            set
            {
                _default_volume2 = value;
            }
        }

        public int buy_sell1
        {
            get
            {
                return _buy_sell1;
            }

            // No range check here, unlike the constructor. A value such as 42 is stored and
            // written as BUY_SELL1=42, and the next construction turns it into 1.
            set
            {
                _buy_sell1 = value;
            }
        }

        public int buy_sell2
        {
            get
            {
                return _buy_sell2;
            }

            set
            {
                _buy_sell2 = value;
            }
        }

        public bool claim_required
        {
            get
            {
                return _claim_required;
            }

            set
            {
                _claim_required = value;
            }
        }

        /// <summary>
        /// Same add-then-store rule as the other string defaults, applied to _accounts.
        /// </summary>
        public string default_account
        {
            get
            {
                return _default_account;
            }
            set
            {
                if (!_accounts.Contains(value))
                    _accounts.Add(value);

                _default_account = value;
            }
        }

        public string default_price_type
        {
            get
            {
                return _default_price_type;
            }
            set
            {
                if (!_price_types.Contains(value))
                    _price_types.Add(value);

                _default_price_type = value;
            }
        }

        public string default_expiration1
        {
            get
            {
                return _default_expiration1;
            }
            set
            {
                if (!_expirations.Contains(value))
                    _expirations.Add(value);

                _default_expiration1 = value;
            }
        }

        public string default_expiration2
        {
            get
            {
                return _default_expiration2;
            }
            set
            {
                if (!_expirations.Contains(value))
                    _expirations.Add(value);

                _default_expiration2 = value;
            }
        }

        public string default_neutral_account
        {
            get
            {
                return _default_neutral_account;
            }
            set
            {
                if (!_neutral_accounts.Contains(value))
                    _neutral_accounts.Add(value);

                _default_neutral_account = value;
            }
        }

        /// <summary>
        /// Both route setters add to the one _routes list, matching the two-pass merge in the
        /// constructor.
        /// </summary>
        public string default_route1
        {
            get
            {
                return _default_route1;
            }
            set
            {
                if (!_routes.Contains(value))
                    _routes.Add(value);

                _default_route1 = value;
            }
        }

        public string default_route2
        {
            get
            {
                return _default_route2;
            }
            set
            {
                if (!_routes.Contains(value))
                    _routes.Add(value);

                _default_route2 = value;
            }
        }

        /// <summary>
        /// Both currency setters share _currencies, so either default can add an entry the other
        /// can later use.
        /// </summary>
        public string default_currency1
        {
            get
            {
                return _default_currency1;
            }
            set
            {
                if (!_currencies.Contains(value))
                    _currencies.Add(value);

                _default_currency1 = value;
            }
        }

        public string default_currency2
        {
            get
            {
                return _default_currency2;
            }
            set
            {
                if (!_currencies.Contains(value))
                    _currencies.Add(value);

                _default_currency2 = value;
            }
        }

        public string default_symbol1
        {
            get
            {
                return _default_symbol1;
            }
            set
            {
                if (!_symbols.Contains(value))
                    _symbols.Add(value);

                _default_symbol1 = value;
            }
        }
        /// <summary>
        /// Shares _symbols with default_symbol1. A symbol added here is written under SYMBOLS and
        /// is merged and sorted again on the next construction.
        /// </summary>
        public string default_symbol2
        {
            get
            {
                return _default_symbol2;
            }
            set
            {
                if (!_symbols.Contains(value))
                    _symbols.Add(value);

                _default_symbol2 = value;
            }
        }

        #endregion Properties 
    }
}

/*
 * Finds the alternate identifiers of the current symbol and then tries to map each one back to
 * symbols. Run first clears the stored identifiers and calls GetAlternateSymbols, which opens a
 * SecurityTable and lets table_OnForwardLookupData copy the first record's ISIN, SEDOL, RIC,
 * CUSIP, Bloomberg code and country into fields. Each Try...Lookup method then opens its own
 * SymbolGuideTable, and table_OnReverseLookupData prints the names returned. Every step waits on
 * the two shared AutoResetEvents: one is signalled when the connection goes live or dies, the
 * other when a data batch has been handled.
 */
using System;
using System.Threading;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Security;
using MitaTia.Api.Domain.SymbolGuide;
using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// This example
    /// (1) looks up the alternate symbols (ISIN, SEDOL, RIC, CUSIP, Bloomberg code) of a symbol
    /// (2) does a reverse lookup of the symbol from each alternate symbol found
    /// </summary>
    class SymbolGuideAlternateSymbology : Example {
        /// <summary>
        /// Alternate identifiers copied from the first forward-lookup record; a null value makes
        /// the matching reverse lookup print a skip message instead of querying.
        /// </summary>
        private String _isin;
        private String _ric;
        private String _cusip;
        private String _bbg;
        private String _sedol;
        /// <summary>
        /// Country of the first forward-lookup record, passed only to the ISIN lookup to narrow its
        /// results.
        /// </summary>
        private String _country;

        // we'll use this one if we need to restrict our search to a particular resultset's Country
        private String _restrictToCountry;

        /// <summary>
        /// Signalled by both the forward and the reverse data handlers once a batch is processed;
        /// an AutoResetEvent releases one wait per Set, so each lookup consumes its own signal.
        /// </summary>
        AutoResetEvent _evtGotData = new AutoResetEvent(false);
        /// <summary>
        /// Set by table_OnLive and by table_OnDead, so the connect wait ends on success or failure
        /// alike; only OnDead prints a failure message.
        /// </summary>
        AutoResetEvent _evtConnected = new AutoResetEvent(false);

        /// <summary>
        /// CTOR
        /// </summary>
        public SymbolGuideAlternateSymbology() : base("SymbolGuide", "look up symbol from SEDOL, CUSIP, ISIN, etc.", ExampleCategory.MarketData, true) {
        }

        protected override void Run(ToolkitApp app) {
            // Cleared before the forward lookup so that identifiers left from an earlier run
            // cannot trigger reverse lookups when this run finds no data.
            _isin = null;
            _ric = null;
            _cusip = null;
            _bbg = null;
            _sedol = null;

            WriteLine("DEMONSTRATING LOOKUPS FOR MIMEDOR SYMBOL '{0}'", _symbol);
            WriteLine("First, do a forward lookup to identify alternative symbols:");
            WriteLine("");

            GetAlternateSymbols(_symbol, app);
            WriteLine("");

            WriteLine("Now, demonstrate how to do the reverse lookups:");
            WriteLine("");

            // The ISIN lookup alone receives the country, which table_OnReverseLookupData uses to
            // drop records from any other country.
            TryIsinLookup(_isin, _country, app);
            TrySedolLookup(_sedol, app);
            TryRicLookup(_ric, app);
            TryCusipLookup(_cusip, app);
            TryBbgLookup(_bbg, app);

            WriteLine("");
            WriteLine("DONE");
        }

        #region forward lookup

        /// <summary>
        /// Waits up to 10000 ms for the connection and then up to 5000 ms for the data; the using
        /// block disposes the table whether the data came, timed out or the connection failed.
        /// </summary>
        private void GetAlternateSymbols(String sym, ToolkitApp app) {
            using (var table = new SecurityTable(app, null)) {
                table.OnSecurity += table_OnForwardLookupData;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;

                table.Start();

                if (WaitAny(10000, _evtConnected)) {
                    WriteLine("LOOK UP ALTERNATE SYMBOLS FOR {0}:", sym);
                    table.WantData(table.TqlForStaticData(sym), true, false);

                    // If no batch arrives within 5000 ms, the identifier fields keep the nulls set
                    // by Run, so every reverse lookup is skipped.
                    if (!WaitAny(5000, _evtGotData)) {
                        WriteLine("... TIMED OUT LOOKING UP ALTERNATE SYMBOLS");
                    }
                }
            }
        }
        #endregion

        #region reverse lookup

        /// <summary>
        /// Uses the same connect-then-request pattern as the other reverse lookups, plus a country
        /// filter held in _restrictToCountry while the request runs.
        /// </summary>
        private void TryIsinLookup(String isin, String country, ToolkitApp app) {
            try {
                if (isin == null) {
                    WriteLine("NO ISIN FOUND ... SKIPPING REVERSE LOOKUP");
                    return;
                }

                WriteLine("ATTEMPTING REVERSE LOOKUP FROM ISIN '{0}'", isin);
                using (var table = new SymbolGuideTable(app)) {
                    table.OnSymbolGuide += table_OnReverseLookupData;
                    table.OnLive += table_OnLive;
                    table.OnDead += table_OnDead;

                    table.Start();

                    if (WaitAny(10000, _evtConnected)) {
                        // Set after the connection wait and before the request, so the handler
                        // sees it when the batch arrives; a null country means no filtering.
                        _restrictToCountry = country;
                        table.WantData(table.TqlForSymbolDataFromIsin(isin), true, false);
    
                        if (!WaitAny(5000, _evtGotData)) {
                            WriteLine("... TIMED OUT");
                        }
                    }
                }
            } finally {
                // Cleared in finally so the later SEDOL, RIC, CUSIP and Bloomberg lookups, which
                // share the same handler, are never filtered, even if this lookup throws.
                _restrictToCountry = null;
            }
        }

        /// <summary>
        /// Returns without creating a table when the RIC is null; otherwise it connects, requests
        /// by RIC and waits up to 5000 ms for table_OnReverseLookupData.
        /// </summary>
        private void TryRicLookup(String ric, ToolkitApp app) {
            if (ric == null) {
                WriteLine("NO RIC FOUND ... SKIPPING REVERSE LOOKUP");
                return;
            }

            WriteLine("ATTEMPTING REVERSE LOOKUP FROM RIC '{0}'", ric);
            using (var table = new SymbolGuideTable(app)) {
                table.OnSymbolGuide += table_OnReverseLookupData;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;

                table.Start();

                if (WaitAny(10000, _evtConnected)) {
                    table.WantData(table.TqlForSymbolDataFromRic(ric), true, false);

                    if (!WaitAny(5000, _evtGotData)) {
                        WriteLine("... TIMED OUT");
                    }
                }
            }
        }

        private void TrySedolLookup(String sedol, ToolkitApp app) {
            if (sedol == null) {
                WriteLine("NO SEDOL FOUND ... SKIPPING REVERSE LOOKUP");
                return;
            }

            WriteLine("ATTEMPTING REVERSE LOOKUP FROM SEDOL '{0}'", sedol);
            using (var table = new SymbolGuideTable(app)) {
                table.OnSymbolGuide += table_OnReverseLookupData;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;

                table.Start();

                if (WaitAny(10000, _evtConnected)) {
                    table.WantData(table.TqlForSymbolDataFromSedol(sedol), true, false);

                    if (!WaitAny(5000, _evtGotData)) {
                        WriteLine("... TIMED OUT");
                    }
                }
            }
        }

        private void TryCusipLookup(String cusip, ToolkitApp app) {
            if (cusip == null) {
                WriteLine("NO CUSIP FOUND ... SKIPPING REVERSE LOOKUP");
                return;
            }

            WriteLine("ATTEMPTING REVERSE LOOKUP FROM CUSIP '{0}'", cusip);
            using (var table = new SymbolGuideTable(app)) {
                table.OnSymbolGuide += table_OnReverseLookupData;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;

                table.Start();

                if (WaitAny(10000, _evtConnected)) {
                    table.WantData(table.TqlForSymbolDataFromCusip(cusip), true, false);

                    if (!WaitAny(5000, _evtGotData)) {
                        WriteLine("... TIMED OUT");
                    }
                }
            }
        }

        private void TryBbgLookup(String bbg, ToolkitApp app) {
            if (bbg == null) {
                WriteLine("NO BLOOMBERG CODE FOUND ... SKIPPING REVERSE LOOKUP");
                return;
            }

            WriteLine("ATTEMPTING REVERSE LOOKUP FROM BLOOMBERG CODE '{0}'", bbg);
            using (var table = new SymbolGuideTable(app)) {
                table.OnSymbolGuide += table_OnReverseLookupData;
                table.OnLive += table_OnLive;
                table.OnDead += table_OnDead;

                table.Start();

                if (WaitAny(10000, _evtConnected)) {
                    table.WantData(table.TqlForSymbolDataFromBbg(bbg), true, false);
    
                    if (!WaitAny(5000, _evtGotData)) {
                        WriteLine("... TIMED OUT");
                    }
                }
            }
        }
        #endregion

        #region event handlers
        private void table_OnDead(object sender, EventArgs e) {
            WriteLine("CONNECTION FAILED");
            _evtConnected.Set();
        }

        private void table_OnLive(object sender, EventArgs e) {
            _evtConnected.Set();
        }

        /// <summary>
        /// Reads only the first record because of the break; bGotData tells an empty batch apart,
        /// and the event is set in both cases so GetAlternateSymbols stops waiting.
        /// </summary>
        private void table_OnForwardLookupData(object sender, DataEventArgs<SecurityRecord> e) {
            bool bGotData = false;
            String sym = null;
            foreach (var s in e) {
                bGotData = true;
                sym = s.DispName;

                _bbg = s.BloombergCode;
                _cusip = s.Cusip;
                _isin = s.IsinNo;
                _ric = s.RicCode;
                _sedol = s.Sedol;
                _country = s.Country;
                break;  // only want first match
            }

            if (bGotData)
                WriteLine("... GOT SYMBOL DATA FOR SYMBOL '{0}'", sym);
            else
                WriteLine("... NO SYMBOL DATA FOUND");

            _evtGotData.Set();
        }

        private void table_OnReverseLookupData(object sender, DataEventArgs<SymbolGuideRecord> e) {
            bool found = false;
            foreach (var s in e) {
                // Records without a display name are dropped, and when a country is set, records
                // from other countries are dropped too; found stays false only if every record was
                // skipped.
                if (s.DispName == null) continue;
                if (_restrictToCountry != null && _restrictToCountry != s.Country) continue;   // we want a lookup in a particular country

                WriteLine("... REVERSE LOOKUP RETURNED '{0}'", s.DispName);
                found = true;
            }

            if (!found)
                WriteLine("... REVERSE LOOKUP DID NOT RETURN ANY SYMBOLS");

            _evtGotData.Set();
        }
        #endregion
    }
}

/*
 * Tests run quick-start examples and compare the lines each writes, or for window examples the
 * text of their controls. Run wires an example's OnLine and OnDone events, starts it on a toolkit
 * app, and can stop it after a set number of lines; whileRunning lets a test work the example's
 * window from its own thread meanwhile. Window tests find forms through WaitForForm, and read or
 * change controls only through OnFormThread, which runs code on the thread owning the form. Until
 * polls a condition for about 30 seconds; tests whose output order may vary sort or filter the
 * lines before comparing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Domain.Order;
using MitaTiaApiQuickStart.Examples;
using MitaTiaApiQuickStart.Examples.OrderBook;
using MitaTiaApiQuickStart.Examples.OrderEntry;
using MitaTiaApiQuickStart.Examples.WinFormExamples;
using Program.Tests.StandIn;
using Xunit;

namespace Program.Tests.QuickStart
{
    /// <summary>
    /// Each example run the way Form1 runs it, behind the permission check, against the stand-in
    /// server serving quickstart.dat; the tests check the lines it writes.
    /// </summary>
    public class ExampleTests
    {
        /// <summary>
        /// Starts the example and waits for it to end; it is stopped once it has written stopAfter
        /// lines. whileRunning runs on the test's thread meanwhile (to work an example's window).
        /// </summary>
        static List<string> Run(Example ex, string symbol = "IBM", int stopAfter = 0, Action whileRunning = null)
        {
            // Granted before the server starts and refused in finally, so a failed assertion does
            // not leave permissions granted for the next test.
            TestPerms.GrantAll();
            try
            {
                using (new StandInServer("quickstart.dat"))
                using (var app = new ClientAdapterToolkitApp())
                {
                    var lines = new List<string>();
                    var done = new ManualResetEvent(false);
                    // The lock guards the list against OnLine being raised on another thread; with
                    // the default stopAfter of 0 the count after Add is never 0, so the example
                    // ends by itself. Stop only asks to end: MarketMakers with stopAfter 2 still
                    // writes two more lines after the second.
                    ex.OnLine += l => { lock (lines) { lines.Add(l); if (lines.Count == stopAfter) ex.Stop(); } };
                    ex.OnDone += (s, e) => done.Set();
                    // Symbol and route are set before Start, so the example reads them when it
                    // begins.
                    ex.Symbol = symbol;
                    ex.Route = "DEMO";
                    ex.Start(app);
                    if (whileRunning != null)
                        whileRunning();
                    // Up to 30 seconds for OnDone; the lines written so far form the failure
                    // message, so a timeout shows how far the example got.
                    bool ended = done.WaitOne(30000);
                    lock (lines)
                    {
                        Assert.True(ended, string.Join("\n", lines));
                        // The copy is made under the lock, so lines still arriving cannot change
                        // the returned list.
                        return lines.ToList();
                    }
                }
            }
            finally
            {
                TestPerms.Refuse();
            }
        }

        static string Date(int y, int m, int d)
        {
            // Uses the current culture's short date pattern (1/4/2024 under en-US), so the
            // expected text follows the machine's culture.
            return new DateTime(y, m, d).ToShortDateString();
        }

        [Fact]
        public void CorpActPrintsTheCorporateActionsOfTheSymbol()
        {
            // The date is formatted by DateTime's default ToString in the current culture, time of
            // day included.
            Assert.Equal(new[] { "Symbol:   IBM", "    Date: " + new DateTime(1999, 5, 27), "    Type: 1", "DONE" }, Run(new CorpAct()));
        }

        [Fact]
        public void DailyBarsPrintsTheDailyWeeklyAndMonthlyBars()
        {
            // The same two bars, a header and a 56-character rule are expected under each of the
            // daily, weekly and monthly headings.
            var bars = new[] { "DATE\t\tHIGH\tLOW\tOPEN\tSETTLE\tACVOL", new string('=', 56),
                Date(2024, 1, 4) + "\t144.6\t143.1\t143.8\t144.00\t1100000", Date(2024, 1, 5) + "\t146.0\t143.9\t144.1\t145.25\t1250000" };
            Assert.Equal(new[] { "--- DAILY BARS ---" }.Concat(bars).Concat(new[] { "--- WEEKLY BARS ---" }).Concat(bars)
                .Concat(new[] { "--- MONTHLY BARS ---" }).Concat(bars).Concat(new[] { "DONE" }), Run(new DailyBars()));
        }

        [Fact]
        public void IntradayBarsPrintsTheBars()
        {
            Assert.Equal(new[] { "DATE\tTIME\tACVOL\tHIGH\tLOW\tOPEN\tSETTLE", Date(2024, 1, 5) + "\t09:30:00\t52000\t144.5\t144.0\t144.1\t144.4",
                Date(2024, 1, 5) + "\t09:45:00\t41000\t144.8\t144.3\t144.4\t144.7", "DONE" }, Run(new IntradayBars()));
        }

        [Fact]
        public void LiveQuoteTableExampleWatchesTheTradesOfTheSymbol()
        {
            // Five lines: the ack, the rule, the watching line and two trades.
            var lines = Run(new LiveQuoteTableExample(), stopAfter: 5);
            // Lines starting with "..." are only checked for presence; the others are compared in
            // order.
            Assert.Contains("... GOT ACK for TQL ITEM LIVEQUOTE;*;1003={'IBM'}", lines);
            Assert.Equal(new[] { "------", "WATCHING IBM FOR 20 SECONDS...", "IBM last 145.25 at 15:59:58", "IBM last 145.3 at 16:00:03" },
                lines.Where(l => !l.StartsWith("...")));
        }

        [Fact]
        public void LiveQuoteCacheExampleWatchesTheTradesOfItsSymbolsAndIgnoresQuotes()
        {
            // Seven lines: three header lines and two trades for each of two symbols.
            var lines = Run(new LiveQuoteCacheExample(), stopAfter: 7);
            Assert.Equal(new[] { "CONNECTED.", "------", "WATCHING INTC and MSFT FOR 20 SECONDS..." }, lines.Take(3));
            // The two symbols' trades may interleave, so they are sorted first; "47.1 at" sorts
            // before "47.12 at" because a space comes before "2".
            Assert.Equal(new[] { "INTC last 47.1 at 15:59:57", "INTC last 47.12 at 16:00:02", "MSFT last 371.35 at 15:59:59", "MSFT last 371.4 at 16:00:01" },
                lines.Skip(3).OrderBy(l => l));
        }

        [Fact]
        public void LiveQuoteFormExampleShowsTheTradeAndQuoteInItsWindow()
        {
            string[] items = null;
            var lines = Run(new LiveQuoteFormExample(), whileRunning: () =>
            {
                // Runs on the test's thread while the example's window runs on another.
                var form = WaitForForm<LiveQuoteForm>();
                // Each item's text before and including the first ": " is cut off; polling goes on
                // until the last trade appears.
                Until(() => (items = OnFormThread(form, () => ((ListBox)form.Controls["listBox1"]).Items.Cast<string>()
                    .Select(i => i.Substring(i.IndexOf(": ") + 2)).ToArray())).Contains("TRADE 145.3"));
                // Clicking Exit closes the window, after which the example writes "...Done" and
                // ends.
                OnFormThread(form, () => { ((Button)form.Controls["btnExit"]).PerformClick(); return 0; });
            });
            // The form is told it is live once its snapshot is in.
            Assert.Contains("CONNECTED OK", items);
            // The remaining items must come in exactly this order once "CONNECTED OK" is set
            // aside.
            Assert.Equal(new[] { "CONNECTING..", "TRADE 145.25", "BID 145.2 ASK 145.3", "TRADE 145.3" }, items.Where(i => i != "CONNECTED OK"));
            Assert.Equal(new[] { "This example runs in its own window.", "Starting...", "...Done" }, lines);
        }

        [Fact]
        public void OptionSymbologyExampleConvertsBetweenFieldsAndSymbolInItsWindow()
        {
            string symbol = null, fields = null;
            var lines = Run(new OptionSymbologyExample(), whileRunning: () =>
            {
                var form = WaitForForm<OptionSymbologyForm>();
                // All control work is done in one call on the form's thread, which owns the
                // controls.
                OnFormThread(form, () =>
                {
                    Func<string, Control> c = name => form.Controls[name];
                    c("txtRoot").Text = "IBM";
                    ((DateTimePicker)c("dtpExpiration")).Value = new DateTime(2024, 1, 19);
                    c("txtStrike").Text = "145";
                    ((Button)c("btnToSymbol")).PerformClick();
                    // Read straight after the click, so it holds the symbol built from root,
                    // expiration and strike.
                    symbol = c("txtSymbol").Text;
                    // A symbol to parse back into the fields with btnToFields.
                    c("txtSymbol").Text = "+MSFT\\20V9\\400";
                    ((Button)c("btnToFields")).PerformClick();
                    var expiry = ((DateTimePicker)c("dtpExpiration")).Value;
                    // An empty error label leaves a trailing space, as in "MSFT 10 20 Put 400 ".
                    fields = string.Join(" ", c("txtRoot").Text, expiry.Month, expiry.Day, c("cmbPutCall").Text, c("txtStrike").Text, c("lblError").Text);
                    ((Button)c("btnClose")).PerformClick();
                    return 0;
                });
            });
            // Root IBM, expiry 2024-01-19 and strike 145 must give this symbol; the parsed one
            // must give October 20, Put and strike 400.
            Assert.Equal("+IBM\\19A4\\145", symbol);
            Assert.Equal("MSFT 10 20 Put 400 ", fields);
            Assert.Equal(new[] { "This example runs in its own window.", "Starting...", "...Done" }, lines);
        }

        [Fact]
        public void MarketMakersPrintsTheQuoteOfEachMarketMaker()
        {
            // Stopped after the two market maker rows; the timed-out line and "DONE." are written
            // after the stop.
            Assert.Equal(new[] { "IBM\tNSDQ\t\t\t145.3\t\t\t145.2\t", "IBM\tARCA\t\t\t\t\t\t145.25\t", "(TIMED OUT OR STOPPED BEFORE 200 UPDATES RECEIVED.)", "DONE." },
                Run(new MarketMakers(), stopAfter: 2));
        }

        [Fact]
        public void MarketMakersBookPrintsTheUpdatesAndTheBookSortedByPrice()
        {
            Assert.Equal(new[] { "GOT INITIAL BOOK; DISPLAYING 10 SECONDS OF UPDATES...", "Update:     ARCA: [ 100@145.25] [    @    ] '' (Bid Set)",
                "BOOK SUMMARY (TOP 20 QUOTES):", "           ARCA\t145.25\t100\t\t\t\t           NSDQ\t145.3\t500\t\t",
                "           NSDQ\t145.2\t300\t\t\t\t               \t\t\t\t", "DONE." }, Run(new MarketMakersBook()));
        }

        [Fact]
        public void NewsPrintsTheFirstHeadlineAndItsStory()
        {
            Assert.Equal(new[] { "WAITING FOR FIRST HEADLINE...", "IBM lab", "HEADLINE RECEIVED, REQUESTING STORY...", "IBM opens a lab.", "DONE." },
                Run(new NewsHeadlinesAndStory()));
        }

        [Fact]
        public void OptionServerCalcPrintsTheGreeksOfTheOption()
        {
            // The option symbol goes in as the symbol; stopping after one line leaves one trade
            // displayed.
            Assert.Equal(new[] { "+IBM\\19A24\\145 0.21 2.35 0.53     145 IBM 145.25", "(TIMED OUT OR STOPPED BEFORE 20 TRADES RECEIVED.)",
                "DISPLAYED 1 TRADES AND IGNORED 0 QUOTES", "DONE." },
                Run(new OptionServerCalc(), "+IBM\\19A24\\145", 1));
        }

        [Fact]
        public void QuoteChainPrintsTheDerivativesOfTheRoot()
        {
            // A root symbol, ES, in place of the IBM default.
            Assert.Equal(new[] { "ESH24\tE-MINI S&P 500 MAR 2024", "ESM24\tE-MINI S&P 500 JUN 2024", "DONE" }, Run(new QuoteChain(), "ES"));
        }

        [Fact]
        public void RegionalPrintsTheTradesOfEachExchange()
        {
            // Stopped after the first update line; the two closing lines follow it.
            Assert.Equal(new[] { "[trade 100@145.25] [N bid 300@145.2] ", "TIMED OUT OR STOPPED BEFORE 20 UPDATES RECEIVED.", "DONE." },
                Run(new RegionalOneSymbol(), stopAfter: 1));
        }

        [Fact]
        public void SecurityPrintsTheStaticData()
        {
            Assert.Equal(new[] { "Symbol: IBM", "Company Name: INTERNATIONAL BUSINESS MACHINES", "Shares Outstanding: 913000000", "DONE" }, Run(new Security()));
        }

        [Fact]
        public void SymInfoPrintsTheSymbol()
        {
            Assert.Equal(new[] { "Symbol: IBM", "DONE" }, Run(new SymInfo()));
        }

        [Fact]
        public void SymbolGuideAlternateSymbologyLooksTheSymbolUpFromEachCodeFound()
        {
            Assert.Equal(new[] { "DEMONSTRATING LOOKUPS FOR MIMEDOR SYMBOL 'IBM'", "First, do a forward lookup to identify alternative symbols:", "",
                "LOOK UP ALTERNATE SYMBOLS FOR IBM:", "... GOT SYMBOL DATA FOR SYMBOL 'IBM'", "", "Now, demonstrate how to do the reverse lookups:", "",
                // IBM.L has the same ISIN in another country.
                "ATTEMPTING REVERSE LOOKUP FROM ISIN 'US4592001014'", "... REVERSE LOOKUP RETURNED 'IBM'",
                "NO SEDOL FOUND ... SKIPPING REVERSE LOOKUP",
                "ATTEMPTING REVERSE LOOKUP FROM RIC 'IBM.N'", "... REVERSE LOOKUP RETURNED 'IBM'",
                "ATTEMPTING REVERSE LOOKUP FROM CUSIP '459200101'", "... REVERSE LOOKUP RETURNED 'IBM'",
                "NO BLOOMBERG CODE FOUND ... SKIPPING REVERSE LOOKUP", "", "DONE" }, Run(new SymbolGuideAlternateSymbology()));
        }

        [Fact]
        public void SymbolGuideCompanyNamePrintsTheSymbolsOfTheCompany()
        {
            Assert.Equal(new[] { "LOOKUP COMPANY NAME:", "   SYMBOL:      MSFT", "      COMPANY:  MICROSOFT CORP", "DONE" }, Run(new SymbolGuideCompanyName()));
        }

        [Fact]
        public void TickerPrintsTheTradesOfTheExchange()
        {
            // Stopped after three lines; sorting makes the check independent of where the ack
            // falls.
            var lines = Run(new Ticker(), stopAfter: 3);
            // The ack may come before or after the first line.
            Assert.Equal(new[] { "... GOT ACK for TQL ITEM LIVEQUOTE;*;6023='NYS',1003='*'", "IBM last 145.3 at 16:00:01", "WATCHING TICKER FOR 20 SECONDS..." },
                lines.OrderBy(l => l));
        }

        [Fact]
        public void DepositPrintsTheBalancesOfEachAccount()
        {
            Assert.Equal(new[] { "GOT BALANCES", "  --> B1.TEST.C2.D2", "      ExcessEquity=(18000,17500)", "      Cash=(25000.5,24000)",
                "      MMR=(1000,1100,1200)", "DONE" }, Run(new Deposit()));
        }

        /// <summary>
        /// The one order in quickstart.dat's book, printed by the order, order book and submit
        /// examples alike.
        /// </summary>
        const string BookOrder = "ORDER O1 UserSubmitOrder LIVE: BUY 200 IBM @ 145 ACCT B1.TEST.C2.D2";

        [Fact]
        public void OrderPrintsTodaysOrders()
        {
            var lines = Run(new Order());
            Assert.Equal(new[] { "GOT TODAY'S ACTIVITY", BookOrder }, lines.Take(2));
            // Elapsed time varies, so only the prefix is checked; Single also fails if more than
            // one line follows the first two.
            Assert.StartsWith("DONE. (elapsed time ", lines.Skip(2).Single());
        }

        [Fact]
        public void OrderBookConsoleExamplePrintsTheBooksFirstOrder()
        {
            var lines = Run(new OrderBookConsoleExample());
            // The book's one order is printed after the count; the elapsed-time line must be the
            // only one left.
            Assert.Equal(new[] { "START LOADING BOOK...", "...DONE LOADING BOOK", "FOUND 1 ORDERS", "FIRST ORDER IS:", BookOrder }, lines.Take(5));
            Assert.StartsWith("DONE. (elapsed time ", lines.Skip(5).Single());
        }

        [Fact]
        public void PositionPrintsEachPosition()
        {
            Assert.Equal(new[] { "GOT TODAY'S POSITIONS", "  --> B1.TEST.C2.D2", "      Symbol IBM, AcctType 1", "      Intraday Long = 300@144.5",
                "      Intraday Short = 100@146", "DONE" }, Run(new Position()));
        }

        [Fact]
        public void PositionBookPrintsTheNetPositionAndItsUpdate()
        {
            // Stopped after the update line; "DONE." comes after the stop.
            Assert.Equal(new[] { "GOT BOOK:", "    BOOK: B1.TEST.C2.D2, IBM, 200 @ 143.75", "WAITING 30 MORE SECONDS FOR UPDATES:",
                "    UPDATE: B1.TEST.C2.D2, IBM, 400 @ 144.75", "DONE." }, Run(new PositionBook(), stopAfter: 4));
        }

        [Fact]
        public void XPermsAccountsPrintsEveryAccount()
        {
            Assert.Equal(new[] { "You are permissioned for the following accounts:", "   B1.MAIN.C1.D1", "   B1.TEST.C2.D2", "DONE" }, Run(new XPermsAccounts()));
        }

        // The book's own order (O1) is displayed but left alone. The submitted order's DELETED
        // event may come after the run has ended.
        [Fact]
        public void SubmitThenCancelCancelsTheOrderOnceItIsLive()
        {
            Assert.Equal(new[] { "SUBMITTING ORDER", BookOrder, "ORDER SI00000001 UserSubmitOrder PENDING: BUY 100 IBM @ Market ACCT B1.TEST.C2.D2",
                "ORDER SI00000001 UserSubmitOrder LIVE: BUY 100 IBM @ Market ACCT B1.TEST.C2.D2", "ORDER LIVE -- SUBMITTING CANCEL",
                "ORDER SI00000002 UserSubmitCancel COMPLETED:   IBM @  ACCT ...", "DONE" },
                Run(new SubmitThenCancel()).Where(l => !l.Contains(" DELETED: ")));
        }

        [Fact]
        public void SubmitThenChangeThenCancelHalvesTheOrderAndCancelsIt()
        {
            // The change's own event, with volume 50, comes before the original order shows LIVE
            // at 50.
            Assert.Equal(new[] { "SUBMITTING ORDER", BookOrder, "ORDER SI00000001 UserSubmitOrder PENDING: BUY 100 IBM @ Market ACCT B1.TEST.C2.D2",
                "ORDER SI00000001 UserSubmitOrder LIVE: BUY 100 IBM @ Market ACCT B1.TEST.C2.D2", "ORDER LIVE -- SUBMITTING CHANGE",
                "ORDER SI00000002 UserSubmitChange COMPLETED: BUY 50 IBM @ Market ACCT B1.TEST.C2.D2", "CHANGE COMPLETED -- SUBMITTING CANCEL",
                "ORDER SI00000001 UserSubmitOrder LIVE: BUY 50 IBM @ Market ACCT B1.TEST.C2.D2",
                "ORDER SI00000003 UserSubmitCancel COMPLETED:   IBM @  ACCT ...", "DONE" },
                Run(new SubmitThenChangeThenCancel()).Where(l => !l.Contains(" DELETED: ")));
        }

        /// <summary>
        /// The settings the staged examples read, as Form2 would save them (another test may have
        /// changed them).
        /// </summary>
        static void StagedSettings()
        {
            // A shared instance: every staged test sets all of these values before it runs.
            var s = MitaTia.Api.Settings.Settings.Instance;
            s.default_symbol1 = "IBM";
            s.default_exchange1 = "NYS";
            s.default_volume1 = 100;
            // The settings keep the side as the enum's int value.
            s.buy_sell1 = (int)OrderBuilder.BuySell.BUY;
            s.default_symbol2 = "MSFT";
            s.default_exchange2 = "NAS";
            s.default_volume2 = 200;
            s.buy_sell2 = (int)OrderBuilder.BuySell.SELL;
            s.default_neutral_account = "B1;TEST;C2;D2";
            s.default_expiration1 = "DAY";
            s.default_price_type = "MKT";
            s.claim_required = false;
        }

        [Fact]
        public void SubmitStagedOrderOptionsSubmitsFourOrdersAndLogsTheirUpdates()
        {
            StagedSettings();
            // Four orders each report PENDING and LIVE; stopping after eight lines and sorting the
            // statuses makes their interleaving irrelevant.
            var lines = Run(new SubmitStagedOrderOptions(), stopAfter: 8);
            Assert.Equal(new[] { "LIVE", "LIVE", "LIVE", "LIVE", "PENDING", "PENDING", "PENDING", "PENDING" },
                lines.Take(8).Select(l => l.Replace("    .... Book Update: IBM , status=", "")).OrderBy(l => l));
            // After the stop, only the timeout line and DONE may follow.
            Assert.Equal(new[] { "TIMED OUT WAITING FOR RESPONSE", "DONE" }, lines.Skip(8));
        }

        [Fact]
        public void SubmitStagedOrderThenChangeThenCancelHalvesTheOrderAndCancelsIt()
        {
            StagedSettings();
            Assert.Equal(new[] { "    .... Book Update: IBM , status=PENDING, quantity=100", "    .... Book Update: IBM , status=LIVE, quantity=100",
                "Submitting Change on Staged Order ... ", "    .... Change: IBM  UserSubmitChange  50", "Submitting Cancel for Staged Order ... ",
                "    .... Book Update: IBM , status=LIVE, quantity=50", "    .... Cancel: IBM  UserSubmitCancel",
                "    .... Book Update: IBM , status=DELETED, quantity=50", "DONE" }, Run(new SubmitStagedOrderThenChangeThenCancel()));
        }

        [Fact]
        public void SubmitStagedPairSubmitsThePairChangesAndCancelsIt()
        {
            StagedSettings();
            Assert.Equal(new[] { "    .... Book Update: PAIR, status=PENDING", "    .... Book Update: IBM LEG, status=PENDING, quantity=100",
                "    .... Book Update: MSFT LEG, status=PENDING, quantity=200", "    .... Book Update: PAIR, status=LIVE",
                "    .... Book Update: IBM LEG, status=LIVE, quantity=100", "    .... Book Update: MSFT LEG, status=LIVE, quantity=200",
                "Submitting Change on Compound and Leg Orders ... ", "    .... Change: !Pair  UserSubmitChange  200", "    .... Book Update: PAIR, status=LIVE",
                "    .... Change: IBM  UserSubmitChange  200", "    .... Book Update: IBM LEG, status=LIVE, quantity=200",
                "    .... Change: MSFT  UserSubmitChange  400", "Submitting Cancel for Pair Order ... ",
                "    .... Book Update: MSFT LEG, status=LIVE, quantity=400", "    .... Cancel: !Pair  UserSubmitCancel",
                "    .... Book Update: PAIR, status=DELETED", "    .... Book Update: IBM LEG, status=DELETED, quantity=200",
                "    .... Book Update: MSFT LEG, status=DELETED, quantity=400", "DONE" },
                Run(new SubmitStagedPair("OrderEntry", "submit staged pair, then change, then cancel", "cancel")));
        }

        [Fact]
        public void OrderBookFormShowsTheBookAndSubmitsTheOrderOfItsTicket()
        {
            TestPerms.GrantAll();
            try
            {
                using (new StandInServer("quickstart.dat"))
                using (new ClientAdapterToolkitApp())
                {
                    // The form gets its own STA thread with a message loop, leaving the test's
                    // thread free to wait and poll.
                    var thread = new Thread(() => Application.Run(new OrderBookForm()));
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    var form = WaitForForm<OrderBookForm>();
                    // Find with true searches nested containers, and Single fails if the name is
                    // missing or repeated.
                    Func<string, Control> c = name => form.Controls.Find(name, true).Single();
                    // Each row is read through the OrderRecord it is bound to, on the form's
                    // thread.
                    Func<string[]> rows = () => OnFormThread(form, () => ((DataGridView)c("m_ordersGrid")).Rows.Cast<DataGridViewRow>()
                        .Select(r => (OrderRecord)r.DataBoundItem).Select(o => string.Join(" ", o.DispName, o.Buyorsell, o.Volume, o.CurrentStatus)).ToArray());
                    // The grid is only read after the status label reports the book loaded.
                    Until(() => OnFormThread(form, () => c("lblStatus").Text) == "Order book loaded OK.");
                    Assert.Equal(new[] { "IBM BUY 200 LIVE" }, rows());

                    // Opening the order (a double click on its row header) and closing its ticket
                    // as a window is closed leaves the order live.
                    form.BeginInvoke(new Action(() => typeof(DataGridView).GetMethod("OnRowHeaderMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(c("m_ordersGrid"), new object[] { new DataGridViewCellMouseEventArgs(-1, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)) })));
                    // The ticket opened from row 0's header.
                    var view = WaitForForm<OrderForm>();
                    // Closing the ticket without a button leaves its DialogResult at Cancel.
                    OnFormThread(view, () => { view.Close(); return 0; });

                    // The ticket is modal: it is filled in while the form's thread shows it.
                    form.BeginInvoke(new Action(() =>
                    {
                        var tree = (TreeView)c("m_accountsTreeView");
                        // The account is chosen by node keys B1, TEST, C2, D2 before New Order is
                        // clicked.
                        tree.SelectedNode = tree.Nodes["B1"].Nodes["TEST"].Nodes["C2"].Nodes["D2"];
                        ((Button)c("_newOrderButton")).PerformClick();
                    }));
                    var ticket = WaitForForm<OrderForm>();
                    // The volume stays at the designer's default of 100, so the new row is
                    // expected as "MSFT SELL 100 LIVE".
                    OnFormThread(ticket, () => { ticket.Symbol = "MSFT"; ticket.Side = "Sell"; ((Button)ticket.Controls["btnOK"]).PerformClick(); return 0; });
                    Until(() => rows().Contains("MSFT SELL 100 LIVE"));
                    // Submitting must leave the book's first order in place.
                    Assert.Contains("IBM BUY 200 LIVE", rows());
                    // Closing the form ends Application.Run on its thread, so Join returns.
                    form.Invoke(new Action(form.Close));
                    thread.Join();
                }
            }
            finally
            {
                TestPerms.Refuse();
            }
        }

        /// <summary>
        /// Returns the first open form of type T once its handle exists and it is visible, so
        /// Invoke on it can run.
        /// </summary>
        static T WaitForForm<T>() where T : Form
        {
            T form = null;
            Until(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault()) != null && form.IsHandleCreated && form.Visible);
            return form;
        }

        /// <summary>
        /// Control.Invoke runs f on the thread owning the form's handle and returns its result as
        /// object, cast back to T.
        /// </summary>
        static T OnFormThread<T>(Form form, Func<T> f)
        {
            return (T)form.Invoke(f);
        }

        /// <summary>
        /// Up to 300 checks, 100 ms apart: about 30 seconds before "timed out" fails the test.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 300, "timed out");
                Thread.Sleep(100);
            }
        }
    }
}

/*
 * Fills a list view from a fixed array of example instances and runs whichever one is selected
 * against the toolkit app passed to the constructor. Each row's Tag holds its example, so
 * selection maps straight back to the instance. The field _running, together with the selection,
 * drives every Enabled flag. While an example runs, the list and the Run button are disabled, so
 * only one example runs at a time. Examples report text and completion through events that may
 * arrive on other threads; the handlers marshal both onto the UI thread.
 */
using System;
using System.Windows.Forms;
using MitaTia.Api.Application;
using MitaTiaApiQuickStart.Examples;
using MitaTiaApiQuickStart.Examples.OrderBook;
using MitaTiaApiQuickStart.Examples.OrderEntry;
using MitaTiaApiQuickStart.Examples.WinFormExamples;

namespace MitaTiaApiQuickStart
{
    /// <summary>
    /// Lists the examples by category; runs the selected one with the symbol and route given, and
    /// shows its output in the terminal, the toolkit log in the Activity Log and the data blocks in
    /// Data Received.
    /// </summary>
    public partial class Form1 : Form
    {
        readonly ToolkitApp _app;
        /// <summary>
        /// Set by Run and cleared only inside the OnDone callback on the UI thread; while it is
        /// non-null, the list and Run stay locked.
        /// </summary>
        Example _running;

        /// <summary>
        /// Each instance lives for the form's lifetime and is reused on every run; Run overwrites
        /// Symbol and Route each time.
        /// </summary>
        readonly Example[] _examples =
        {
            new CorpAct(),
            new DailyBars(),
            new IntradayBars(),
            new LiveQuoteTableExample(),
            new LiveQuoteCacheExample(),
            new LiveQuoteFormExample(),
            new OptionSymbologyExample(),
            new MarketMakers(),
            new MarketMakersBook(),
            new NewsHeadlinesAndStory(),
            new OptionServerCalc(),
            new QuoteChain(),
            new RegionalOneSymbol(),
            new Security(),
            new SymInfo(),
            new SymbolGuideAlternateSymbology(),
            new SymbolGuideCompanyName(),
            new Ticker(),
            new Deposit(),
            new Order(),
            new OrderBookConsoleExample(),
            new Position(),
            new PositionBook(),
            new XPermsAccounts(),
            new SubmitThenCancel(),
            new SubmitThenChangeThenCancel(),
            new SubmitStagedOrderOptions(),
            new SubmitStagedOrderThenChangeThenCancel(),
            new SubmitStagedPair("OrderEntry", "submit staged pair, then change, then cancel", "cancel"),
        };

        public Form1(ToolkitApp app)
        {
            InitializeComponent();
            _app = app;

            foreach (Example xEx in _examples)
            {
                // The columns are category, table and description; the Tag lets SelectedExample
                // cast the row back to its example.
                var xItem = new ListViewItem(new[] { xEx.Category.ToString(), xEx.Table, xEx.Description });
                xItem.Tag = xEx;
                lvExamples.Items.Add(xItem);
                // Subscribed once per instance here, so repeated runs add no duplicate handlers.
                xEx.OnLine += example_OnLine;
                xEx.OnDone += example_OnDone;
            }
            EnableControls();
        }

        Example SelectedExample
        {
            // Only the first selected item counts; with no selection this yields null and every
            // example-specific control is disabled.
            get { return lvExamples.SelectedItems.Count == 0 ? null : (Example)lvExamples.SelectedItems[0].Tag; }
        }

        void EnableControls()
        {
            Example xEx = SelectedExample;
            lvExamples.Enabled = _running == null;
            txtSymbol.Enabled = xEx != null && xEx.NeedsMarketDataConnectivity;
            txtRoute.Enabled = xEx != null && xEx.UsesRoute;
            btnSettings.Enabled = xEx != null && xEx.UsesSettings;
            btnRun.Enabled = xEx != null && _running == null;
            // Stop also depends on the running example's CanStop, so an example that cannot stop
            // leaves it disabled for the whole run.
            btnStop.Enabled = _running != null && _running.CanStop;
        }

        // Examples write from their own thread and from toolkit threads.
        void example_OnLine(string line)
        {
            // Lines arriving after the form is disposed are dropped rather than marshalled to a
            // dead window.
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(new Action<string>(terminal.WriteLine), line);
            else
                terminal.WriteLine(line);
        }

        void example_OnDone(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;
            // Always queued, even from the UI thread, so the reset runs after any pending queued
            // writes from the same thread.
            BeginInvoke(new Action(() =>
            {
                _running = null;
                EnableControls();
            }));
        }

        private void lvExamples_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // Assigned before the null check; with nothing selected it stays null and nothing is
            // started.
            _running = SelectedExample;
            if (_running == null)
                return;

            // All three panes are cleared so they show only this run.
            terminal.Clear();
            logControl.Clear();
            dataControl.Clear();
            _running.Symbol = txtSymbol.Text.Trim();
            _running.Route = txtRoute.Text.Trim();
            // Controls are locked before Start, so the user cannot start a second run while this
            // one begins.
            EnableControls();
            _running.Start(_app);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Stop only asks the example to end; _running is cleared later, when OnDone fires.
            if (_running != null)
                _running.Stop();
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (var xForm = new Form2())
                xForm.ShowDialog(this);
        }

        private void btnOrderBook_Click(object sender, EventArgs e)
        {
            new OrderBookForm().Show(this);
        }
    }
}

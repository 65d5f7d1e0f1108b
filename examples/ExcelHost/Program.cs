// Does Excel's part for the Excel add-in (004 CalmeVo + 007 LorvoRix), over a stand-in workbook:
// - as Excel does for =RTD("CalmeVo.RT",...), it creates CalmeVo.RT, starts it with its own
//   callback, connects position, order, balance and trade topics (and a malformed one), refreshes
//   them when notified, and at the end disconnects them and terminates the server;
// - as Excel does for the COM add-in, it creates LorvoRix.AddinModule with the workbook's
//   application as its host and clicks each ribbon button;
// - as the order grid's VBA macros do, it creates CalmeVo.OrderList over an order-entry grid and
//   sends, cancels and refreshes the orders.
// Dialogs are filled in and confirmed as a user would; message boxes are read and closed. It prints
// the cells each job wrote, or the refusal it met.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using CalmeVo;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    class UpdateEvent : Excel.IRTDUpdateEvent
    {
        public readonly AutoResetEvent Notified = new AutoResetEvent(false);

        public void UpdateNotify()
        {
            Notified.Set();
        }
    }

    static class Program
    {
        // The user's files: the symbol list saved from the Historic dialog, and a column layout.
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "ExcelHost");
        static Excel.Application _app;
        static Excel.Worksheet _sheet;
        // What the user meets during one action (dialogs, message boxes), in order.
        static readonly List<string> _met = new List<string>();
        static readonly HashSet<Form> _seen = new HashSet<Form>();
        // The file the user picks in the next file dialog, and the choice in the Orientation dialog.
        static string _file;
        static bool _across;

        [STAThread]
        static void Main()
        {
            Directory.CreateDirectory(Folder);
            File.Delete(Path.Combine(Folder, "historic.slf"));
            File.WriteAllLines(Path.Combine(Folder, "quotes.bvw"), new[] { "TRDPRC_1~Last", "BID~Bid", "ASK~Ask" });
            // What the symbol and field searches of RTUtility find.
            MitatiaRtd.RTUtility.Symbols.AddRange(new[] { "IBM~INTL BUSINESS MACHINES", "MSFT~MICROSOFT CORP", "AAL~AMERICAN AIRLINES GROUP" });
            MitatiaRtd.RTUtility.Fields.AddRange(new[] { "TRDPRC_1~Last", "HST_CLOSE~Close", "ACVOL_1~Volume" });

            // Dialogs run their own message loop, in which this timer answers them.
            var dialogs = new System.Windows.Forms.Timer { Interval = 200 };
            dialogs.Tick += (s, e) => AnswerNewDialogs();
            dialogs.Start();

            // The workbook: Book1 with Sheet1, which holds two legacy formulas for Resolve Macros.
            _app = new Excel.Application();
            _sheet = (Excel.Worksheet)_app.ActiveSheet;
            _sheet.Cells[40, 2].Formula = "='Book1.xla'!RLTKData(\"IBM\",\"TRDPRC_1\")";
            _sheet.Cells[41, 2].Formula = "=MIMEDOR|LIVEQUOTE!'LIVEQUOTE;TRDPRC_1,BID;1003={IBM,MSFT}'";

            Console.WriteLine("== RTD: Excel creates CalmeVo.RT for =RTD(\"CalmeVo.RT\",...)");
            Excel.IRtdServer rt = new RT();
            var callback = new UpdateEvent();
            Console.WriteLine("ServerStart: {0}", rt.ServerStart(callback));
            string[][] topics =
            {
                new[] { "2", "20797", "DEMO;TEST;C100;D1", "1", "IBM" },   // net position in IBM
                new[] { "6", "20683", "", "1", "IBM", "B" },               // status of the IBM buy order
                new[] { "9", "23066", "DEMO;TEST;C100;D1" },               // excess equity
                new[] { "10", "1003", "", "1" },                           // symbol of the latest execution
                new[] { "POSITION", "IBM" },                               // malformed
            };
            for (int id = 0; id < topics.Length; id++)
            {
                Array strings = topics[id];
                bool getNew = true;
                Console.WriteLine("ConnectData {0} [{1}]: {2}", id, string.Join("|", topics[id]), rt.ConnectData(id, ref strings, ref getNew));
            }
            Refresh(rt, callback);

            Console.WriteLine();
            Console.WriteLine("== Ribbon: Excel loads LorvoRix.AddinModule; each button is clicked");
            var module = new LorvoRix.AddinModule { HostApplication = _app };
            List<ADXRibbonButton> buttons = module.GetContainer().Components.OfType<ADXRibbonButton>().Where(b => b.Visible).ToList();
            foreach (ADXRibbonButton button in buttons)
            {
                string name = button.Id.Substring(3, button.Id.IndexOf('_') - 3);
                if (name == "Market")
                    _app.Selection = _sheet.Cells[2, 2];
                else if (name == "HistoricData")
                    _app.Selection = _sheet.Cells[8, 2];
                else if (name == "LoadSymbols")
                    Select(30, 2, 30, 2, Path.Combine(Folder, "historic.slf"), true);
                else if (name == "SearchSymbols")
                    Select(32, 2, 34, 2, null, false);
                else if (name == "LoadFields")
                    Select(32, 4, 32, 4, Path.Combine(Folder, "quotes.bvw"), false);
                else if (name == "SearchFields")
                    Select(32, 6, 32, 8, null, false);
                Click(buttons, button, name);
            }

            Console.WriteLine();
            Console.WriteLine("== RTD after the ribbon's Start");
            Refresh(rt, callback);
            for (int id = 0; id < topics.Length; id++)
                rt.DisconnectData(id);
            rt.ServerTerminate();
            Console.WriteLine("DisconnectData, ServerTerminate: done");

            Console.WriteLine();
            Console.WriteLine("== Sheet orders: the order grid's macros (Send, Cancel, Refresh) over CalmeVo.OrderList");
            var orders = new Excel.Worksheet(_app, "Orders");
            object[][] grid =
            {
                new object[] { "Beltafen EMS Order Entry" },
                new object[] { "Order Entry", null, null, null, null, null, null, null, null, null, null, "Order Status" },
                new object[] { "Tag", "Active", "Side", "Quantity", "Symbol", "Price Type", "Price", "Stop Price", "Time In Force", "Route", "Account", "ID", "Status", "Reason" },
                new object[] { "20692", "3", "20677", "20401", "1003", "20680", "20403", "23052", "20678", "20681", "7", "20404", "20683", "20684" },
                new object[] { "093000-000", "YES", "BUY", "100", "IBM", "Limit", "145.25", "", "DAY", "DEMO", "DEMO;TEST;C100;D1" },
                new object[] { "093000-001", "YES", "SELL", "50", "MSFT", "Market", "", "", "DAY", "DEMO", "DEMO;MAIN;C200;D1" },
                new object[] { "093000-002", "NO", "BUY", "1", "AAL", "Market", "", "", "DAY", "DEMO", "DEMO;TEST;C100;D1" },
            };
            for (int r = 0; r < grid.Length; r++)
            {
                for (int c = 0; c < grid[r].Length; c++)
                    orders.Cells[r + 1, c + 1].Value = grid[r][c];
                if (r >= 4)
                    for (int c = 12; c <= 14; c++)
                        orders.Cells[r + 1, c].Formula = string.Format("=IFERROR(RtApiOrdByTag(A{0},\"{1}\"),\"\")", r + 1, grid[3][c - 1]);
            }
            // Set orderList = CreateObject("CalmeVo.OrderList")
            var list = new OrderList();
            Vba("ReadRange schemaRow, firstOrderRow, lastOrderRow, True", () => list.ReadRange(orders.Cells[4, 1], orders.Cells[5, 1], null, true) + ", orders read: " + list.NumOrders());
            Vba("SendOrders pwd, True, True, True, True", () => list.SendOrders("", true, true, true, true));
            Vba("CancelOrders True, True, True, False", () => list.CancelOrders(true, true, true, false));
            Vba("RefreshOrders True", () => list.RefreshOrders(true));

            Environment.Exit(0);
        }

        static void Select(int row1, int col1, int row2, int col2, string file, bool across)
        {
            _app.Selection = _sheet.Range[_sheet.Cells[row1, col1], _sheet.Cells[row2, col2]];
            _file = file;
            _across = across;
        }

        /// <summary>
        /// Waits for the server's notification (up to 3 s), then fetches the changed topics as
        /// Excel does.
        /// </summary>
        static void Refresh(Excel.IRtdServer rt, UpdateEvent callback)
        {
            if (!callback.Notified.WaitOne(3000))
            {
                Console.WriteLine("RefreshData: no notification");
                return;
            }
            int count = 0;
            var values = (object[,])rt.RefreshData(ref count);
            var seen = new HashSet<string>();
            for (int j = 0; j < count; j++)
                if (seen.Add(values[0, j] + "=" + values[1, j]))
                    Console.WriteLine("RefreshData topic {0}: {1}", values[0, j], values[1, j]);
        }

        /// <summary>
        /// Clicks a ribbon button as Office does (not when it is disabled) and prints what the user
        /// met, the cells that changed, and the changes to the buttons and the application.
        /// </summary>
        static void Click(List<ADXRibbonButton> buttons, ADXRibbonButton button, string name)
        {
            Console.WriteLine("-- {0} ({1})", button.Caption, name);
            if (!button.Enabled)
            {
                Console.WriteLine("   disabled");
                return;
            }
            Dictionary<string, string> before = Cells(), captions = buttons.ToDictionary(b => b.Id, State);
            int throttle = _app.RTD.ThrottleInterval;
            object statusBar = _app.StatusBar;
            _met.Clear();
            button.PerformClick();
            foreach (string m in _met)
                Console.WriteLine("   " + m);
            var changed = Cells().Where(c => !before.ContainsKey(c.Key) || before[c.Key] != c.Value).ToList();
            foreach (var row in changed.GroupBy(c => c.Key.Split(':')[0]))
                Console.WriteLine("   row {0}: {1}", row.Key, string.Join(" | ", row.Select(c => c.Key.Split(':')[1] + " " + c.Value)));
            foreach (ADXRibbonButton b in buttons.Where(b => captions[b.Id] != State(b)))
                Console.WriteLine("   button {0} -> {1}", captions[b.Id], State(b));
            if (name == "StartData")
                Console.WriteLine("   realtime data started: {0}; order data started (RunState): {1}; RTUtility.UserCanTrade: {2}",
                    ComFactoryUtil.RTUtility.RealtimeDataStarted, RunState.IsStarted(), ComFactoryUtil.RTUtility.UserCanTrade(""));
            if (_app.RTD.ThrottleInterval != throttle)
                Console.WriteLine("   RTD throttle interval: {0} -> {1}", throttle, _app.RTD.ThrottleInterval);
            if (_app.StatusBar != statusBar)
                Console.WriteLine("   status bar: {0}", _app.StatusBar);
            if (_met.Count == 0 && changed.Count == 0)
                Console.WriteLine("   no cells written");
        }

        static string State(ADXRibbonButton b)
        {
            return b.Caption + (b.Enabled ? "" : " (disabled)");
        }

        /// <summary>
        /// The used cells of the sheet, keyed "row:A1-address".
        /// </summary>
        static Dictionary<string, string> Cells()
        {
            var cells = new Dictionary<string, string>();
            foreach (Excel.Range c in _sheet.UsedRange)
                if (c.Value != null)
                    cells[c.Row + ":" + GridBuilder.ToColString(c.Column) + c.Row] = c.Value.ToString();
            return cells;
        }

        /// <summary>
        /// Runs a macro line; a run-time error shows its innermost message, as VBA's error box does.
        /// </summary>
        static void Vba(string line, Func<object> call)
        {
            _met.Clear();
            string result;
            try
            {
                result = call().ToString();
            }
            catch (Exception e)
            {
                result = "run-time error: " + e.GetBaseException().Message;
            }
            Console.WriteLine("orderList.{0}: {1}", line, result);
            foreach (string m in _met)
                Console.WriteLine("   " + m);
        }

        static void AnswerNewDialogs()
        {
            foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                if (f.Visible && _seen.Add(f))
                    f.BeginInvoke((Action)(() => Answer(f)));
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        static IEnumerable<T> All<T>(Control c) where T : Control
        {
            return c.Controls.Cast<Control>().SelectMany(k => All<T>(k)).Concat(c.Controls.OfType<T>());
        }

        /// <summary>
        /// Types the text into a box and presses Enter.
        /// </summary>
        static void Type(TextBox box, string text)
        {
            box.Text = text;
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyPressEventArgs('\r') });
        }

        /// <summary>
        /// Fills in and confirms each dialog as the user would; message boxes are read and closed.
        /// </summary>
        static void Answer(Form f)
        {
            switch (f.GetType().Name)
            {
                case "MessageBoxForm":
                    _met.Add(string.Format("message box \"{0}\": {1}", f.Text, f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)));
                    f.Close();
                    break;
                case "DialogForm":
                    _met.Add(string.Format("file dialog \"{0}\": {1}", f.Text, _file));
                    All<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = _file;
                    All<Button>(f).First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                    break;
                case "SetupMarketData":
                    Type(Find<TextBox>(f, "txtSymbol"), "IBM,MSFT");
                    Type(Find<TextBox>(f, "txtField"), "TRDPRC_1,BID,ASK");
                    _met.Add("dialog \"Setup Market Data\": quotes of IBM,MSFT, fields TRDPRC_1,BID,ASK, OK");
                    Find<Button>(f, "Ok").PerformClick();
                    break;
                case "SetupHistoricData":
                    Find<TextBox>(f, "txtExtraSymbol").Text = "IBM,MSFT";
                    Find<Button>(f, "btnAdd").PerformClick();
                    Find<ComboBox>(f, "cmbDataPeriod").SelectedItem = "Daily";
                    Find<NumericUpDown>(f, "edtDayBack").Value = 3;
                    var columns = Find<CheckedListBox>(f, "lstColumns");
                    for (int i = 0; i < columns.Items.Count; i++)
                        columns.SetItemChecked(i, new[] { "Date", "Close", "Volume" }.Contains(columns.Items[i]));
                    _met.Add("dialog \"" + f.Text + "\": symbols IBM,MSFT, Daily, 3 days back, columns Date,Close,Volume; Save the symbols");
                    _file = Path.Combine(Folder, "historic.slf");
                    Find<Button>(f, "btnSave").PerformClick();
                    _met.Add("dialog \"" + f.Text + "\": OK");
                    Find<Button>(f, "Ok").PerformClick();
                    break;
                case "Orientation":
                    _met.Add("dialog \"Orientation\": " + (_across ? "Horizontally" : "Vertically") + ", OK");
                    Find<RadioButton>(f, _across ? "rdbHorizontally" : "rdbVertically").Checked = true;
                    Find<Button>(f, "btnOk").PerformClick();
                    break;
                case "Configurator":
                    _met.Add("dialog \"Settings\": custom update interval 500 ms, keep saved values, OK");
                    Find<RadioButton>(f, "rdbCustom").Checked = true;
                    Find<NumericUpDown>(f, "ctrlNumInterval").Value = 500;
                    Find<CheckBox>(f, "cbKeepDefaults").Checked = true;
                    Find<Button>(f, "btnOK").PerformClick();
                    break;
                case "About":
                    _met.Add(string.Format("dialog \"{0}\": {1}, link {2}, OK", f.Text, Find<Label>(f, "lblTitle").Text, Find<LinkLabel>(f, "lnkSplash").Text));
                    Find<Button>(f, "btnOk").PerformClick();
                    break;
                default:
                    _met.Add("window \"" + f.Text + "\" closed");
                    f.Close();
                    break;
            }
        }
    }
}

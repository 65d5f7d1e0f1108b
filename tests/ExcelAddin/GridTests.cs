/*
 * Drives the add-in's grid builder end to end in a new Excel instance and checks the cells it
 * writes for the order, position and balance grids. Build points a private static order entry of
 * ComFactoryUtil at AccountsOrderEntry, whose book lists two fixed accounts. It then starts
 * DataCache and arms a WinForms timer that fills in and confirms the setup dialog once DoSetupGrid
 * shows it. The static is cleared in a finally block, so later tests find no leftover entry. Row
 * reads a span of cell formulas as strings so a whole row can be checked in one assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ApiProxy;
using ApiProxy.Entry;
using CalmeVo;
using CalmeVo.Cache;
using CalmeVo.SetupForm;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Program.Tests.ExcelAddin
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, so this class and
    /// the other "order server" classes take turns with process-wide state such as DataCache.
    /// </summary>
    [Collection("order server")]
    public class GridTests
    {
        /// <summary>
        /// An order entry over a book of the test's own that lists two accounts, as the order
        /// server would; the grids read the accounts from it.
        /// </summary>
        class AccountsOrderEntry : OrderEntry
        {
            public override void AddRef() { }

            /// <summary>
            /// Installs the fixed book and reports success without connecting anywhere, so the
            /// grids can read accounts with no server behind them.
            /// </summary>
            public override bool Connect()
            {
                Book = new AccountsBook();
                return true;
            }
        }

        /// <summary>
        /// Reports itself connected and ready, counts no live or sent orders, ignores every submit,
        /// change and cancel, and only answers GetAccounts with real data.
        /// </summary>
        class AccountsBook : IEntryBook
        {
            public bool Connected { get { return true; } }
            public int NumLive { get { return 0; } }
            public int NumChangesSent { get { return 0; } }
            public int NumOrdersSent { get { return 0; } }
            public int NumCancelsSent { get { return 0; } }
            public void Submit(string tag, string bank, string branch, string customer, string deposit, string route, string symbol, int secType, string buyOrSell, int volume, double price, ushort baseCode, string expiration, string fields, bool isStagedOrder = false) { }
            public string LookupId(string tag) { return ""; }
            public void Dispose() { }
            public void Change(string tag, string id, string fields) { }
            public void Cancel(string tag, string id) { }
            public void CancelAll(string bank, string branch, string customer, string deposit, string symbol, string buyOrSell) { }
            public void RequestPastOrderEvents(int nSecondsBack) { }
            public bool IsReady() { return true; }
            public void CancelAll() { }
            /// <summary>
            /// The accounts come comma-separated, TEST before MAIN. The tests expect MAIN first
            /// wherever the grids sort them: semicolons in the order and position grids, commas
            /// kept in the balance rows.
            /// </summary>
            public List<string> GetAccounts() { return new List<string> { "DEMO,TEST,C100,D1", "DEMO,MAIN,C200,D1" }; }
        }

        /// <summary>
        /// Searches nested controls too and requires exactly one match; Single throws on none or
        /// several, which fails the test right there.
        /// </summary>
        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Builds a grid at B2 of a new workbook as the Orders, Positions or Balances button does,
        /// with the setup dialog filled in by the user and confirmed.
        /// </summary>
        static Excel.Worksheet Build(GridType type, Action<GridSetupForm> fill)
        {
            // If the field is renamed, GetField returns null and the SetValue on the next line
            // throws.
            FieldInfo orderEntry = typeof(ComFactoryUtil).GetField("_orderEntry", BindingFlags.NonPublic | BindingFlags.Static);
            orderEntry.SetValue(null, new AccountsOrderEntry());
            try
            {
                // The add-in's cache starts from the order server, the collection's.
                DataCache.Start();
                var app = new Excel.Application();
                var sh = (Excel.Worksheet)app.ActiveSheet;
                // The 100 ms ticks arrive through the message loop while the dialog is up. The
                // timer is disposed on the first tick that finds a visible GridSetupForm, so the
                // dialog is filled in and confirmed exactly once.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // Visible skips any hidden GridSetupForm still listed in OpenForms.
                    GridSetupForm dlg = Application.OpenForms.OfType<GridSetupForm>().FirstOrDefault(f => f.Visible);
                    if (dlg == null)
                        return;
                    timer.Dispose();
                    fill(dlg);
                    // Clicking button1 confirms the dialog, letting DoSetupGrid go on to write the
                    // grid.
                    Find<Button>(dlg, "button1").PerformClick();
                };
                timer.Start();
                // The grid is anchored at B2 (row 2, column 2), so every assertion counts from row
                // 2 and column B.
                new GridBuilder().DoSetupGrid(sh.Cells[2, 2], type);
                return sh;
            }
            finally
            {
                // Cleared even when the setup throws, so no later test picks up this entry from
                // the static.
                orderEntry.SetValue(null, null);
            }
        }

        static string[] Row(Excel.Worksheet sh, int row, int firstCol, int lastCol)
        {
            // Columns are 1-based and inclusive. For example, Row(sh, 4, 2, 14) calls Range(2, 13)
            // and reads the 13 cells B4 through N4.
            return Enumerable.Range(firstCol, lastCol - firstCol + 1).Select(c => (string)sh.Cells[row, c].Formula).ToArray();
        }

        [Fact]
        public void TheOrderEntryGridWritesItsHeadersFieldIdsInputsStatusFormulasAndMacros()
        {
            // Only the same-account-for-all box is ticked; every other setting keeps the dialog's
            // default.
            Excel.Worksheet sh = Build(GridType.Order, dlg => Find<CheckBox>(Find<Control>(dlg, "order"), "cbSameAccountForAll").Checked = true);

            Assert.Equal("Beltafen EMS Order Entry", sh.Cells[2, 2].Formula);
            Assert.Equal(new[] { "Order Entry", "Order Status" }, new string[] { sh.Cells[3, 2].Formula, sh.Cells[3, 13].Formula });
            Assert.Equal(new[] { "Tag", "Active", "Side", "Quantity", "Symbol", "Price Type", "Price", "Stop Price", "Time In Force", "Route", "Account", "ID", "Tag" },
                Row(sh, 4, 2, 14));
            // Row 5 holds a field id under each header; the Tag id appears again under the status
            // section's Tag.
            Assert.Equal(new[] { "20692", "3", "20677", "20401", "1003", "20680", "20403", "23052", "20678", "20681", "7", "20404", "20692" }, Row(sh, 5, 2, 14));
            // A tag is six digits, a dash and a three-digit row index: 000 for the first order row
            // and 002 for the third (row 8).
            Assert.Matches(@"^\d{6}-000$", (string)sh.Cells[6, 2].Formula);
            Assert.Equal(new[] { "NO", "BUY", "1", "IBM", "Market", "", "", "DAY", "DEMO", "DEMO;MAIN;C200;D1" }, Row(sh, 6, 3, 12));
            // The Active column only accepts NO or YES.
            Assert.Equal("NO,YES", (string)sh.Cells[6, 3].Validation.Formula1);
            // The status ID cell looks the order up by the tag in B6 and shows empty text when the
            // lookup errors.
            Assert.Equal("=IFERROR(RtApiOrdByTag(B6,\"20404\"),\"\")", sh.Cells[6, 13].Formula);
            // The second and third rows take the first row's account and their own symbol and tag.
            Assert.Equal(new[] { "F", "=R6C12" }, new string[] { sh.Cells[7, 6].Formula, sh.Cells[7, 12].Formula });
            Assert.Matches(@"^\d{6}-002$", (string)sh.Cells[8, 2].Formula);
            Assert.Equal("CME", sh.Cells[8, 6].Formula);
            // The Send, Cancel and Refresh buttons run macros written into the sheet's module.
            Assert.Equal(38, sh.Application.ActiveWorkbook.VBProject.VBComponents.Item("Sheet1").CodeModule.CountOfLines);
        }

        [Fact]
        public void TheAlphabeticPositionsGridWritesNumberedRowsAndPositionFormulas()
        {
            Excel.Worksheet sh = Build(GridType.Position, dlg =>
            {
                // rbAlphabetic is searched for on the whole dialog, nbrNumRows only inside the
                // position panel, and two rows are asked for.
                Find<RadioButton>(dlg, "rbAlphabetic").Checked = true;
                Find<NumericUpDown>(Find<Control>(dlg, "position"), "nbrNumRows").Value = 2;
            });

            Assert.Equal("Beltafen EMS Current Positions (Alphabetical)", sh.Cells[2, 2].Formula);
            Assert.Equal(new[] { "Index", "Symbol", "Net Position", "Average Price", "Last", "Close", "Net Change", "Update Time", "Account" }, Row(sh, 3, 2, 10));
            // B4 holds the row count, 2, taken from nbrNumRows; the other cells of row 4 hold each
            // column's field id.
            Assert.Equal(new[] { "2", "1003", "20797", "8107", "1006", "1021", "1011", "5", "8" }, Row(sh, 4, 2, 10));
            // Only the first index is a literal; each later index adds 1 to the cell above, so B6
            // computes 2.
            Assert.Equal(new[] { "1", "=$B5 + 1" }, new string[] { sh.Cells[5, 2].Formula, sh.Cells[6, 2].Formula });
            // Each cell passes its row's index from column B (RC2), its column's field id from row
            // 4 (R4C) and the account from column J (RC10), with semicolons turned back into
            // commas.
            Assert.Equal("=IFERROR(RtApiPosSorted( RC2, R4C, SUBSTITUTE(RC10,\";\",\",\")), \"\")", sh.Cells[5, 4].Formula);
            // Quote fields stay empty in a 64-bit process.
            Assert.Equal("", sh.Cells[5, 6].Formula);
            // Both rows default to the first account of the sorted list.
            Assert.Equal(new[] { "DEMO;MAIN;C200;D1", "DEMO;MAIN;C200;D1" }, new string[] { sh.Cells[5, 10].Formula, sh.Cells[6, 10].Formula });
            Assert.Equal("DEMO;MAIN;C200;D1,DEMO;TEST;C100;D1", (string)sh.Cells[6, 10].Validation.Formula1);
            // Row 7 is empty, so exactly the two requested rows were written.
            Assert.Equal("", sh.Cells[7, 2].Formula);
        }

        [Fact]
        public void TheBalancesGridWritesARowAndABalanceFormulaForEachAccount()
        {
            // The dialog is confirmed as it opens; the balances grid takes only its defaults.
            Excel.Worksheet sh = Build(GridType.Balance, dlg => { });

            Assert.Equal("Beltafen EMS Balances", sh.Cells[2, 2].Formula);
            // The header row and the field-id row are read across B and C and joined.
            Assert.Equal(new[] { "Account", "Available Excess", "7", "23066" }, Row(sh, 3, 2, 3).Concat(Row(sh, 4, 2, 3)).ToArray());
            // One row per account, MAIN before TEST, with the commas kept. Each formula takes the
            // account from column B and the field id from row 4.
            Assert.Equal(new[] { "DEMO,MAIN,C200,D1", "=IFERROR(RtApiBalance( RC2, R4C), \"\")" }, Row(sh, 5, 2, 3));
            Assert.Equal(new[] { "DEMO,TEST,C100,D1", "=IFERROR(RtApiBalance( RC2, R4C), \"\")" }, Row(sh, 6, 2, 3));
            // Row 7 is empty, so there is exactly one row for each of the two accounts.
            Assert.Equal("", sh.Cells[7, 2].Formula);
        }
    }
}

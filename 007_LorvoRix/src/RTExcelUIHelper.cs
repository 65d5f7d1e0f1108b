/*
 * Runs the add-in's Excel commands. Almost every public On… method first checks the user through a
 * login call, then does one job: starts, stops or refreshes real-time data, runs a setup wizard,
 * fills the selection with symbols or fields, lays out an order, position or balance grid, or
 * opens a dialog or web page. The commands that write cells share one pattern. They read
 * ActiveSheet and Selection, switch calculation to manual, write the cells, and restore the
 * previous calculation mode. ChangeFormulas and WriteNewFormulas are two steps of a rewrite: the
 * first expands LIVEQUOTE and LIVECHART formulas into per-cell RLTKData and RLTKHist formulas held
 * in lists, and the second writes a list onto a sheet. The template folder is cached in
 * TemplateFolderPath, and a keep-defaults flag is kept under the current user's registry hive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Timers;

using AddinExpress.MSO;

using CalmeVo;
using CalmeVo.SetupForm;
using CalmeVo.Cache;

using System.IO;
using Microsoft.Win32;
using Microsoft.Office.Interop.Excel;

namespace LorvoRix
{
    partial class RTExcelUIHelper
    {
        /// <summary>
        /// Caption for the message boxes shown by WriteNewFormulas and DoSetupGrid. It is public,
        /// static and not readonly, so any code can replace it for every instance.
        /// </summary>
        public static string AppTitle = "Beltafen EMS for Microsoft Excel";

        /// <summary>
        /// Finalizer: runs on the garbage collector's finalizer thread at an unpredictable time
        /// after the object becomes unreachable, and passes 1 to DoShutDown.
        /// </summary>
        ~RTExcelUIHelper()
        {
            ComFactoryUtil.RTUtility.DoShutDown(1);
        }


        /// <summary>
        /// The GridBuilder created here is the one that DoSetupGrid forwards to, so OnOrders,
        /// OnPositions and OnBalances depend on it.
        /// </summary>
        public RTExcelUIHelper()
        {
            _gridBld = new GridBuilder();
        }

        private void UserNotPermError()
        {
            // Modal box with a stop icon; the command that triggered it resumes only after the
            // user dismisses it.
            MessageBox.Show("User authentication failed. Please contact customer support.", "Beltafen EMS", MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        private void UserNoTradingPermError()
        {
            MessageBox.Show("User authentication failed for Beltafen EMS Order Scripting. Please contact customer support.", "Beltafen EMS", MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Called at the start of most commands, so each command repeats the DoLogin call. When
        /// DoLogin returns false, the error box is shown and false is returned.
        /// </summary>
        private Boolean AutheticateUser()
        {
            Boolean bRet = true;

            if (ComFactoryUtil.RTUtility.DoLogin("") == false)
            {
                UserNotPermError();
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// bRet starts as true and only CreateExcelSheet's result replaces it. So a failed login or
        /// a CreateWizard result of false still makes this return true, without a sheet being
        /// created.
        /// </summary>
        private Boolean Run(BaseProduct menuSel, ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            bool bRet = true;
            if (AutheticateUser() == true)
            {
                if (menuSel.CreateWizard(ref theExcelApp) == true)
                {
                    bRet = menuSel.CreateExcelSheet(ref theExcelApp);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Writes the first '~'-separated token of each array entry into consecutive cells,
        /// starting at the selection's top-left cell. Example: entries "IBM~x" and "MSFT" with
        /// A1:C1 selected give A1 = IBM and B1 = MSFT. Writing is not bounded by the selection, so
        /// five entries in a three-column selection run on to E1. Returns false only when the
        /// orientation dialog is cancelled, and then no cell is written.
        /// </summary>
        private Boolean PopulateSelection(ref Worksheet sh, ref Range shSelectedCell, ref System.Array arr)
        {
            // A null or empty array returns true with nothing written.
            if ((null != arr) && (arr.GetLength(0) > 0))
            {
                Orient orientation = Orient.VERTICAL; // default vertical

                // For a multi-cell range, Row and Column give its top-left cell, which anchors the
                // writes.
                int row = shSelectedCell.Row;
                int col = shSelectedCell.Column;
                // Only ask for orientation if no contiguous cells selected
                if (arr.GetLength(0) > 1)
                {
                    // Columns are tested before rows, so a 2x2 block is filled horizontally.
                    if (shSelectedCell.Columns.Count > 1)
                    {
                        orientation = Orient.HORIZONTAL; // default to horizontal, more columns than rows
                    }
                    else if (shSelectedCell.Rows.Count > 1)
                    {
                        orientation = Orient.VERTICAL; // default to vertical, more rows than columns
                    }
                    else
                    {
                        // Only a single selected cell reaches the dialog; its OrientationType
                        // decides the direction.
                        Orientation orientationDlg = new Orientation();
                        orientationDlg.StartPosition = FormStartPosition.CenterScreen;
                        if (DialogResult.OK != orientationDlg.ShowDialog())
                        {
                            return false;
                        }
                        orientation = orientationDlg.OrientationType;
                    }
                }

                // Iterating a System.Array casts each element to string. A non-string element
                // throws InvalidCastException and a null element makes Split throw; the callers
                // catch both.
                foreach (string str in arr)
                {
                    // Split always yields at least one element, so index 0 exists even for an
                    // entry without '~'.
                    List<string> fidList = new List<string>(str.Split('~'));

                    if (orientation == Orient.VERTICAL)
                    {
                        // The post-increment moves to the next row after each write; the column
                        // stays fixed.
                        sh.Cells[row++, col] = fidList[0].Trim();
                    }
                    else
                    {
                        sh.Cells[row, col++] = fidList[0].Trim();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same orientation rules and anchor as PopulateSelection, but the cell text also carries
        /// the second '~' token in parentheses. Example: "Bid~Bid Price~x" becomes "Bid ( Bid Price
        /// )". A third or later token is ignored.
        /// </summary>
        private Boolean PopulateFields(ref Worksheet sh, ref Range shSelectedCell, ref System.Array arr)
        {
            if ((null != arr) && (arr.GetLength(0) > 0))
            {
                Orient orientation = Orient.VERTICAL; // default vertical

                int row = shSelectedCell.Row;
                int col = shSelectedCell.Column;
                // Only ask for orientation if no contiguous cells selected
                if (arr.GetLength(0) > 1)
                {
                    if (shSelectedCell.Columns.Count > 1)
                    {
                        orientation = Orient.HORIZONTAL; // default to horizontal, more columns than rows
                    }
                    else if (shSelectedCell.Rows.Count > 1)
                    {
                        orientation = Orient.VERTICAL; // default to vertical, more rows than columns
                    }
                    else
                    {
                        Orientation orientationDlg = new Orientation();
                        orientationDlg.StartPosition = FormStartPosition.CenterScreen;
                        if (DialogResult.OK != orientationDlg.ShowDialog())
                        {
                            return false;
                        }
                        orientation = orientationDlg.OrientationType;
                    }
                }

                foreach (string str in arr)
                {
                    List<string> fidlist = new List<string>(str.Split('~'));

                    string name = fidlist[0].Trim();
                    // An entry without '~' is written as its trimmed first token alone.
                    if (fidlist.Count > 1)
                    {
                        name += " ( " + fidlist[1].Trim() + " )";
                    }

                    if (orientation == Orient.VERTICAL)
                    {
                        sh.Cells[row++, col] = name.Trim();
                    }
                    else
                    {
                        sh.Cells[row, col++] = name.Trim();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// bField picks SearchFields over SearchSymbols, and both are called with an empty string
        /// and 0. The result goes through PopulateSelection, so even field results are written as
        /// their first '~' token only. The method returns true once the search ran, even when the
        /// orientation dialog is cancelled or writing throws.
        /// </summary>
        private bool SelectChoice(Boolean bField, ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Worksheet sh = (Worksheet)theExcelApp.ActiveSheet;
            if (null == sh)
            {
                return false;
            }
            // If the selection is not a cell range, such as a chart, this cast throws
            // InvalidCastException rather than producing null.
            Range shSelectedCell = (Range)theExcelApp.Selection;
            if (null == shSelectedCell)
            {
                return false;
            }
            // Authentication comes after the sheet and selection checks, so with nothing selected
            // no login is attempted.
            if (AutheticateUser() == false)
            {
                return false;
            }

            string strComboInput = "";
            List<string> FidList = new List<string>();
            System.Array Selection = null;

            if (bField == true)
            {
                Selection = ComFactoryUtil.RTUtility.SearchFields(strComboInput, 0);
            }
            else
            {
                Selection = ComFactoryUtil.RTUtility.SearchSymbols(strComboInput, 0);
            }

            // The user's calculation mode is saved so it can be restored. Manual mode keeps each
            // cell write from triggering a recalculation of the workbook.
            XlCalculation calcSetting = theExcelApp.Calculation;
            theExcelApp.Calculation = XlCalculation.xlCalculationManual;
            try
            {
                PopulateSelection(ref sh, ref shSelectedCell, ref Selection);
            }
            catch (Exception)
            {
            }
            // Reached even when writing failed, because the catch above swallows the exception, so
            // the saved mode is always put back.
            theExcelApp.Calculation = calcSetting;

            return true;
        }

        /// <summary>
        /// Shows msg in Excel's status bar and starts a one-shot timer that clears it after
        /// displayTime milliseconds. With AutoReset false, Elapsed fires once.
        /// </summary>
        private bool DisplayStatusBarMessage(string msg, int displayTime, ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            theExcelApp.StatusBar = msg;
            System.Timers.Timer t = new System.Timers.Timer();
            t.AutoReset = false;
            t.Interval = displayTime;
            // A local copy is needed because a ref parameter cannot be captured by an anonymous
            // method.
            Microsoft.Office.Interop.Excel._Application app = theExcelApp;
            t.Elapsed += new ElapsedEventHandler(delegate(object source, ElapsedEventArgs e) {
                app.StatusBar = null;
                // The timer disposes itself from its own handler. Capturing t in the delegate
                // keeps it referenced until then.
                t.Dispose(); // Cleanup the Timer
            }
            );
            t.Start();
            return true;
        }


        /// <summary>
        /// Passes each cell formula containing "RLTK" to FixupRLTK, and each containing "RtApi" to
        /// FixupRtApi. A changed result is written back and counted in nUpdated, and an identical
        /// result is counted in nNotUpdated. Cells with neither text are not counted. The counters
        /// are incremented, never reset, so a caller can total them over several ranges.
        /// </summary>
        private Boolean FixupFormulas(Range RangeFormulas, ref int nUpdated, ref int nNotUpdated)
        {
            foreach (Range cell in RangeFormulas)
            {
                string formula = cell.Formula.ToString();
                // RLTK is tested first, so a formula containing both texts goes only through
                // FixupRLTK.
                if (formula.Contains("RLTK"))
                {
                    string fixedFormula = FixupFormula.FixupRLTK(formula);
                    if (fixedFormula == formula)
                    {
                        nNotUpdated++;
                    }
                    else
                    {
                        nUpdated++;
                        cell.Formula = fixedFormula;
                    }
                }
                else if (formula.Contains("RtApi"))
                {
                    string fixedFormula = FixupFormula.FixupRtApi(formula);
                    if (fixedFormula == formula)
                    {
                        nNotUpdated++;
                    }
                    else
                    {
                        nUpdated++;
                        cell.Formula = fixedFormula;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Makes two passes over the range. The first counts, for each distinct LIVECHART formula
        /// text, how many rows it starts. The second expands each live formula into one entry per
        /// target cell in rtChanged. Other formulas go to rtUnchanged at their own position, and
        /// formulas already in RLTKData or RLTKHist form go to neither list. Nothing is written to
        /// the sheet here.
        /// </summary>
        private Boolean ChangeFormulas(Range RangeFormulas, ref List<RTFormulachange> rtChanged, ref List<RTFormulachange> rtUnchanged)
        {
            // Holds the previous cell's formula text, so a run of cells with identical text is
            // expanded only from its first cell.
            string livequoteFormula = "";

            // First: Find out how many rows of Charts there are so we know how many to make.
            int nChartLine;
            int nNumChartRows = 0;
            int nLastLine = 0;
            Dictionary<string, int> livechartFormulaCnt = new Dictionary<string, int>();
            foreach (Range cell in RangeFormulas)
            {
                string line = cell.Formula.ToString();
                // nLastLine is updated for every cell, and a range is enumerated across a row
                // before moving down, so only the first cell of each row can be counted. Example:
                // one LIVECHART formula filling A1:C3 gives a count of 3.
                if (line.Contains("LIVECHART") && cell.Row != nLastLine && !line.Contains("RLTKData") && !line.Contains("RLTKHist"))
                {
                    if (livechartFormulaCnt.ContainsKey(line))
                    {
                        livechartFormulaCnt[line] = livechartFormulaCnt[line] + 1;
                    }
                    else
                    {
                        livechartFormulaCnt[line] = 1;
                    }
                }
                nLastLine = cell.Row;
            }

            foreach (Range cell in RangeFormulas)
            {
                string line = cell.Formula.ToString();
                // A cell repeating the previous cell's text belongs to a block already expanded,
                // so it is skipped and also not listed as unchanged.
                if (line == livequoteFormula) {
                    continue;
                }
                // Formulas already in the target form are remembered but not listed, so they stay
                // as they are.
                if (line.Contains("RLTKData") || line.Contains("RLTKHist"))
                {
                    livequoteFormula = line;
                    continue;
                }

                if (line.Contains("LIVEQUOTE"))
                {
                    // Builds a grid: one row per symbol and one column per field, anchored at this
                    // cell. Example: fields "Bid,Ask" between the semicolons and {'IBM','MSFT'}
                    // after the marker, with the cell at B2. That gives B2 =
                    // RLTKData("IBM","Bid(LIVEQUOTE)") and C2 for Ask, then B3 and C3 for MSFT.
                    string[] cols = ParseLivequoteColumns(line);
                    string[] rows = ParseLivequoteRows(line);

                    int nRow = cell.Row;
                    int nCol = cell.Column;

                    foreach (string row in rows)
                    {
                        foreach (string col in cols)
                        {
                            // RTFormulachange is a struct declared without new, so every field
                            // must be set before it can be added.
                            RTFormulachange cell_formula;
                            cell_formula.Row = nRow;
                            cell_formula.Col = nCol++;
                            // Quotes are blanked and the result trimmed on the symbol only. Field
                            // names are inserted exactly as split.
                            cell_formula.formulaValue = string.Format("=RLTKData(\"{0}\",\"{1}(LIVEQUOTE)\")", row.Replace('\'', ' ').Trim(), col);
                            //  now add it to the list
                            rtChanged.Add(cell_formula);
                        }
                        nRow++;
                        // Each new symbol row starts back at the anchor column.
                        nCol = cell.Column;
                    }
                }
                else if (line.Contains("LIVECHART"))
                {
                    string[] cols = ParseLivequoteColumns(line);
                    // Uses the row count from the first pass. It falls back to 100 rows when the
                    // first pass never counted this exact text.
                    if (livechartFormulaCnt.ContainsKey(line))
                    {
                        nNumChartRows = livechartFormulaCnt[line];
                    }
                    else
                    {
                        nNumChartRows = 100;
                    }

                    int nFrequency = 1;
                    // The parts are read by position. Part 0 holds the symbol after '=', part 1
                    // the frequency, and part 2 the interval with quotes blanked. int.Parse throws
                    // FormatException on non-numeric text, and the exception leaves
                    // ChangeFormulas.
                    string[] rows = ParseLiveChartRows(line);

                    string sSymbol = "";
                    string strInterval = "";
                    int nInterval = -1;

                    for (nChartLine = 0; nChartLine < rows.Length; nChartLine++)
                    {
                        string[] chartParts;
                        if (nChartLine == 0)
                        {
                            chartParts = rows[nChartLine].Split('=');
                            if (chartParts.Length > 1)
                            {
                                sSymbol = chartParts[1];
                            }
                        }
                        else if (nChartLine == 1)
                        {
                            chartParts = rows[nChartLine].Split('=');
                            if (chartParts.Length > 1)
                            {
                                nFrequency = int.Parse(chartParts[1]);
                            }
                        }
                        else if (nChartLine == 2)
                        {
                            chartParts = rows[nChartLine].Split('=');
                            if (chartParts.Length > 1)
                            {
                                nInterval = int.Parse(chartParts[1].Replace('\'', ' ').Trim());
                            }
                        }
                    }

                    // Convert from LIVECHART to RTLKHist interval format
                    if (line.Contains("DAILY"))
                    {
                        strInterval = "DAILY";
                        if (nInterval == 1)
                        {
                            strInterval = "Weekly";
                        }
                        else if (nInterval == 2)
                        {
                            strInterval = "Monthly";
                        }
                    }
                    else if (line.Contains("INTRADAY"))
                    {
                        strInterval = "Intraday" + nInterval.ToString();
                    }
                    else if (line.Contains("TICKS"))
                    {
                        strInterval = "Trades";
                    }

                    // Row and column of the first cell of this formula
                    int nRow = cell.Row;
                    int nCol = cell.Column;

                    // Each chart row gets one RLTKHist per field. Its arguments are the 1-based
                    // row index i+1 out of nNumChartRows, plus the frequency and fixed flag and
                    // time values. Example: three rows of field Close anchored at D5 give D5, D6
                    // and D7 with indexes 1, 2 and 3 of 3.
                    for (int i = 0; i < nNumChartRows; i++)
                    {
                        foreach (string col in cols)
                        {
                            RTFormulachange cell_formula;
                            cell_formula.Row = nRow;
                            cell_formula.Col = nCol++;
                            cell_formula.formulaValue = string.Format("=RLTKHist(\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\", \"{7}\",\"{8}\", \"{9}\", \"{10}\", \"{11}\")",
                                                                                    sSymbol.Replace('\'', ' ').Trim(),
                                                                                    col,
                                                                                    strInterval,
                                                                                    0,
                                                                                    i + 1,
                                                                                    nNumChartRows,
                                                                                    nFrequency,
                                                                                    "False",
                                                                                    "False",
                                                                                    "False",
                                                                                    "9:30",
                                                                                    "15:30"
                                                                                    );
                            //  now add it to the list
                            rtChanged.Add(cell_formula);
                        }
                        nRow++;
                        nCol = cell.Column;
                    }
                }
                else
                {
                    //  Not Equal - Not in Dictionary.  Not a live formula.   Add it to the list.
                    RTFormulachange cell_formula;
                    // Cells without a live formula, including constants and blanks, keep their
                    // original text and position in rtUnchanged.
                    cell_formula.Row = cell.Row;
                    cell_formula.Col = cell.Column;
                    cell_formula.formulaValue = cell.Formula.ToString();
                    rtUnchanged.Add(cell_formula);
                }
                // Updated after every cell that was not skipped, so the duplicate test always
                // compares with the preceding handled cell.
                livequoteFormula = line;
            }

            return true;
        }

        /// <summary>
        /// Writes each entry's formula to its Row and Col in list order. On the first failure it
        /// shows the sheet, the position, the cell's current formula and the new formula, then
        /// rethrows. Entries written before the failure stay on the sheet.
        /// </summary>
        private Boolean WriteNewFormulas(Worksheet sh, ref List<RTFormulachange> rtFormulatChangeStruct)
        {
            // Declared outside the loop so the catch block knows which entry failed.
            int nRowsWritten = 0;
            try
            {
                // Write the new formula's
                for (nRowsWritten = 0; nRowsWritten < rtFormulatChangeStruct.Count; nRowsWritten++)
                {
                    sh.Cells[rtFormulatChangeStruct[nRowsWritten].Row, rtFormulatChangeStruct[nRowsWritten].Col].Formula = rtFormulatChangeStruct[nRowsWritten].formulaValue;
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("Error replacing Formula: Sheet: {0} \nRow{1}: Col{2}\nFormula: {3}\n New Formula: {4}\nError: {5}",
                                        sh.Name,
                                        rtFormulatChangeStruct[nRowsWritten].Row,
                                        rtFormulatChangeStruct[nRowsWritten].Col,
                                        sh.Cells[rtFormulatChangeStruct[nRowsWritten].Row, rtFormulatChangeStruct[nRowsWritten].Col].Formula,
                                        rtFormulatChangeStruct[nRowsWritten].formulaValue,
                                        ex.Message
                                       );
                MessageBox.Show(msg.ToString(), AppTitle);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Returns the text strictly between the first and last ';', split on commas. Example:
        /// "x;Bid,Ask;y" gives Bid and Ask. With fewer than two semicolons the whole formula is
        /// split.
        /// </summary>
        private string[] ParseLivequoteColumns(string formula)
        {
            if (formula.IndexOf(';') > -1 && formula.LastIndexOf(';') > -1 && (formula.LastIndexOf(';') - formula.IndexOf(';') > 0))
            {
                // The length is last minus first minus 1, which excludes both semicolons.
                formula = formula.Substring(formula.IndexOf(';') + 1, (formula.LastIndexOf(';') - formula.IndexOf(';')) - 1);
            }

            return formula.Split(',');
        }

        /// <summary>
        /// Takes everything after the five-character "1003=" marker and turns braces into spaces,
        /// which ChangeFormulas later trims. Without the marker the whole formula is split.
        /// </summary>
        private string[] ParseLivequoteRows(string formula)
        {
            if (formula.IndexOf("1003=") > -1)
            {
                formula = formula.Substring(formula.IndexOf("1003=") + 5);
                formula = formula.Replace('{', ' ');
                formula = formula.Replace('}', ' ');
            }

            return formula.Split(',');
        }

        /// <summary>
        /// Unlike ParseLivequoteRows, this keeps the marker, so part 0 starts with it and splitting
        /// that part on '=' puts the symbol at index 1.
        /// </summary>
        private string[] ParseLiveChartRows(string formula)
        {
            if (formula.IndexOf("1003=") > -1)
            {
                formula = formula.Substring(formula.IndexOf("1003="));
            }

            return formula.Split(',');
        }

        /// <summary>
        /// The data cache must start before any grid is built. If it fails, the exception text is
        /// shown and false is returned with the sheet untouched. Otherwise the current selection
        /// and grid type go to GridBuilder.DoSetupGrid.
        /// </summary>
        private Boolean DoSetupGrid(GridType gt, ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            try
            {
                DataCache.Start();
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("Unable to initialize order data connection.  You may require order entry scripting permissions.");
                msg.AppendFormat("(Cache error is: {0})", ex.Message);
                MessageBox.Show(msg.ToString(), AppTitle);
                return false;
            }

            Microsoft.Office.Interop.Excel.Range range = (Range)theExcelApp.Selection;

            if (range == null)
            {
                MessageBox.Show("Please select a cell to indicate the grid layout position.", AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            _gridBld.DoSetupGrid(range, gt);
            return true;
        }

        /// <summary>
        /// Both the login and the trading check must succeed. Each call repeats the login, so
        /// commands that call AutheticateUser and then this method log in twice.
        /// </summary>
        public bool UserCanTrade()
        {
            if (AutheticateUser() == false)
            {
                return false;
            }

            if (ComFactoryUtil.RTUtility.UserCanTrade("") == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts real-time data for any authenticated user. RunState is set only when trading is
        /// allowed, and true is returned either way.
        /// </summary>
        public bool OnStartData()
        {
            if (AutheticateUser() == false)
            {
                return false;
            }

            ComFactoryUtil.RTUtility.StartRealtimeData(1);
            if (UserCanTrade() == true)
            {
                RunState.SetState(true);
            }
            return true;
        }

        /// <summary>
        /// Stops data with no prior login. The trading check afterwards still runs the login, and
        /// RunState is cleared only if trading is allowed.
        /// </summary>
        public bool OnStopData()
        {
            ComFactoryUtil.RTUtility.StartRealtimeData(0);

            if (UserCanTrade() == true)
            {
                RunState.SetState(false);
            }

            return true;
        }

        /// <summary>
        /// The refresh call is made before the active-sheet check, so with no active sheet it is
        /// still sent but false is returned. Excel's RTD refresh is then skipped.
        /// </summary>
        public bool OnRefreshData(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            if (AutheticateUser() == false)
            {
                return false;
            }

            ComFactoryUtil.RTUtility.DoRefresh(1);

            Worksheet sh = (Worksheet)theExcelApp.ActiveSheet;
            if (null == sh)
            {
                return false;
            }

            theExcelApp.RTD.RefreshData();
            return true;
        }
        /// <summary>
        /// Runs the livequote product through the login, wizard and sheet-creation sequence in Run.
        /// </summary>
        public bool OnSetupMarketData(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            BaseProduct menuSel = new livequote();
            return Run(menuSel, ref theExcelApp);
        }

        /// <summary>
        /// Same sequence as OnSetupMarketData, using the chart product.
        /// </summary>
        public bool OnSetupHistoricData(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            BaseProduct menuSel = new chart();
            return Run(menuSel, ref theExcelApp);
        }

        public bool OnSearchSymbol(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            return SelectChoice(false, ref theExcelApp);
        }

        /// <summary>
        /// Same checks as SelectChoice, then lets the user pick a symbol file and writes its lines
        /// into the selection. Cancelling the dialog returns true with nothing written.
        /// </summary>
        public bool OnLoadSymbols(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Worksheet sh = (Worksheet)theExcelApp.ActiveSheet;
            if (null == sh)
            {
                return false;
            }
            Range shSelectedCell = (Range)theExcelApp.Selection;
            if (null == shSelectedCell)
            {
                return false;
            }
            if (AutheticateUser() == false)
            {
                return false;
            }

            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = ComFactoryUtil.RTUtility.GetMimedorFolder() + "\\Parm";
            fd.Filter = "Symbol files (*.slf)|*.slf|All files (*.*)|*.*";
            fd.Title = "Select a symbol(slf) file";

            if (DialogResult.OK == fd.ShowDialog())
            {
                List<string> lstItems = new List<string>();
                lstItems = FileUtil.Instance.ReadCustomFile(fd.FileName.ToString().Trim());

                // PopulateSelection takes a System.Array, so the list is copied into a zero-based
                // string array. An empty file gives length 0, and no cells are written.
                System.Array arr = System.Array.CreateInstance(typeof(string), lstItems.Count);
                int i = 0;
                foreach (string string1 in lstItems)
                {
                    arr.SetValue(string1, i++);
                }

                XlCalculation calcSetting = theExcelApp.Calculation;
                theExcelApp.Calculation = XlCalculation.xlCalculationManual;
                try
                {
                    // Only the first '~' token of each line reaches the sheet.
                    PopulateSelection(ref sh, ref shSelectedCell, ref arr);
                }
                catch (Exception)
                {
                }
                theExcelApp.Calculation = calcSetting;
            }

            fd.Dispose();

            return true;

        }

        public bool OnSearchFields(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            return SelectChoice(true, ref theExcelApp);
        }

        /// <summary>
        /// Splits each entry on '|'. The first part is appended to theFidList, and the second part,
        /// or "" when there is none, to theTblList. The two lists grow in step, so the same index
        /// pairs a field with its table. Example: "Bid|Quotes" adds Bid and Quotes; "Bid" adds Bid
        /// and "". Parts after the second are dropped, and the lists are appended to rather than
        /// cleared.
        /// </summary>
        public static void SplitFieldTable(ref List<string> theList, ref List<string> theFidList, ref List<string> theTblList)
        {
            foreach (String str in theList)
            {
                List<String> fidList = new List<String>(str.Split('|'));
                if (fidList.Count > 0)
                {
                    theFidList.Add(fidList[0]);
                    if (fidList.Count > 1)
                    {
                        theTblList.Add(fidList[1]);
                    }
                    else
                    {
                        theTblList.Add("");
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnLoadSymbols, but the layout file is parsed by RTUtility.LoadFields, and the
        /// cells are filled by PopulateFields, which adds each entry's second token in parentheses.
        /// </summary>
        public bool OnLoadFields(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Worksheet sh = (Worksheet)theExcelApp.ActiveSheet;
            if (null == sh)
            {
                return false;
            }
            Range shSelectedCell = (Range)theExcelApp.Selection;
            if (null == shSelectedCell)
            {
                return false;
            }
            if (AutheticateUser() == false)
            {
                return false;
            }

            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = ComFactoryUtil.RTUtility.GetMimedorFolder() + "\\Parm";
            fd.Filter = "bvw files (*.bvw)|*.bvw";
            fd.Title = "Select a column layout(bvw) file";

            if (DialogResult.OK == fd.ShowDialog())
            {

                System.Array arr = ComFactoryUtil.RTUtility.LoadFields(fd.FileName.ToString().Trim(), 0);

                XlCalculation calcSetting = theExcelApp.Calculation;
                theExcelApp.Calculation = XlCalculation.xlCalculationManual;
                try
                {
                    PopulateFields(ref sh, ref shSelectedCell, ref arr);
                }
                catch (Exception)
                {
                }
                theExcelApp.Calculation = calcSetting;
            }

            fd.Dispose();
            return true;

        }

        /// <summary>
        /// The login and trading checks both run before the data cache is started in DoSetupGrid.
        /// OnPositions and OnBalances follow the same sequence.
        /// </summary>
        public bool OnOrders(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            if (AutheticateUser() == false)
            {
                return false;
            }

            if (UserCanTrade() == false)
            {
                return false;
            }
            return DoSetupGrid(GridType.Order, ref theExcelApp);
        }

        public bool OnPositions(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            if (AutheticateUser() == false)
            {
                return false;
            }

            if (UserCanTrade() == false)
            {
                return false;
            }
            return DoSetupGrid(GridType.Position, ref theExcelApp);
        }

        public bool OnBalances(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            if (AutheticateUser() == false)
            {
                return false;
            }

            if (UserCanTrade() == false)
            {
                return false;
            }
            return DoSetupGrid(GridType.Balance, ref theExcelApp);
        }

        /// <summary>
        /// The dialog starts from Excel's current RTD throttle interval in milliseconds and the
        /// stored keep-defaults flag. Only OK writes both back; cancelling changes nothing.
        /// </summary>
        public bool OnConfigureExcel(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            // Start init of the dialog and defaults
            Configurator cfgr = new Configurator();
            cfgr.StartPosition = FormStartPosition.CenterParent;
            cfgr.Interval = theExcelApp.RTD.ThrottleInterval;
            cfgr.KeepDefaults = ReadKeepDefaultsRegistry();
            // End init of the dialog and defaults

            if (DialogResult.OK == cfgr.ShowDialog())
            {
                theExcelApp.RTD.ThrottleInterval = cfgr.Interval;
                WriteKeepDefaultsRegistry(cfgr.KeepDefaults);
            }
            cfgr.Dispose();
            return true;
        }

        public bool OnHelp(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            // Help.ShowHelp with a null parent opens the address in the system's default handler.
            Help.ShowHelp(null, "http://www.tradingdesk.example/excel/templates");
            return true;
        }

        public bool OnDownload(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Help.ShowHelp(null, "http://www.tradingdesk.example/excel/downloads");
            return true;
        }

        /// <summary>
        /// Cached template folder. OnTemplates fills it through SetTemplateFolderPath only while it
        /// is null or whitespace.
        /// </summary>
        public string TemplateFolderPath { get; set; }

        /// <summary>
        /// Search order: %MimedorDIR%\Excel\ first, then for each name in the list %APPDATA% and then
        /// %ProgramFiles%. The first existing folder wins. When none exists, TemplateFolderPath is
        /// left unchanged.
        /// </summary>
        public void SetTemplateFolderPath()
        {
            // Leading and trailing separators make each candidate a full folder path that ends in
            // a backslash.
            string subDir = "\\Excel\\";
            List<string> dirVendors = new List<string>()
            {
                "MIMEDOR",
                "Mitatia",
                "BeltafenEMS"
            };

            // check %talDir%\Excel\
            string dirToCheck = Environment.GetEnvironmentVariable("MimedorDIR") + subDir;
            // An unset variable returns null, and concatenation treats null as empty. The path
            // checked then becomes \Excel\ on the current drive's root.
            if (System.IO.Directory.Exists(dirToCheck))
            {
                TemplateFolderPath = dirToCheck;
                return;
            }

            // check %APPDATA%\<vendor>\Excel\
            // check %ProgramFiles%\<vendor>\Excel\
            foreach (string dirVendor in dirVendors)
            {
                dirToCheck = Environment.GetEnvironmentVariable("APPDATA") + "\\" + dirVendor + subDir;
                if (System.IO.Directory.Exists(dirToCheck))
                {
                    TemplateFolderPath = dirToCheck;
                    return;
                }
                dirToCheck = Environment.GetEnvironmentVariable("ProgramFiles") + "\\" + dirVendor + subDir;
                if (System.IO.Directory.Exists(dirToCheck))
                {
                    TemplateFolderPath = dirToCheck;
                    return;
                }
            }
        }

        /// <summary>
        /// Lookup runs only while no path is cached, but existence is rechecked on every call. A
        /// cached folder that was later removed therefore leads to the error box. The method
        /// returns true in both cases.
        /// </summary>
        public bool OnTemplates(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            if (string.IsNullOrWhiteSpace(TemplateFolderPath))
            {
                SetTemplateFolderPath();
            }

            if (!string.IsNullOrEmpty(TemplateFolderPath) && System.IO.Directory.Exists(TemplateFolderPath))
            {
                // FileInfo supplies the absolute form of the path handed to Explorer.
                System.IO.FileInfo fi = new FileInfo(TemplateFolderPath);
                System.Diagnostics.Process.Start("explorer.exe", fi.FullName);
            }
            else
            {
                MessageBox.Show("Cannot locate the template folder. Verify your environment variables and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            return true;
        }

        public bool OnHelpDesk(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            string url = "http://help.tradingdesk.example/docs/#../Subsystems/EMS%20Excel%20Plugin/Content/Topics/Overview.htm?TocPath=Excel%2520Plugin%2520Quick%2520Start%2520Guide%257C_____1";
            System.Windows.Forms.Help.ShowHelp(null, url);
            return true;
        }

        public bool OnReportProblem(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Help.ShowHelp(null, "http://www.tradingdesk.example/excel/templates");
            return true;
        }

        public bool OnAbout(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            // The splash address comes from RTUtility and must be set on the dialog before
            // ShowDialog.
            string url = ComFactoryUtil.RTUtility.GetSplashUrl();
            About aboutDlg = new About();
            aboutDlg.SetSplashUrl(url);
            aboutDlg.StartPosition = FormStartPosition.CenterParent;
            aboutDlg.ShowDialog();
            return true;
        }

        /// <summary>
        /// CreateSubKey opens each level under the current user's hive, or creates it if missing.
        /// The flag is stored as an int, so 1 or 0 is written as a DWORD. Failures are only written
        /// to the console.
        /// </summary>
        public void WriteKeepDefaultsRegistry(bool bKeepDefaults)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("BELTAFEN Software Group LLC").CreateSubKey("MitaTiaForExcel");
                if (rk != null)
                {
                    int nVal = 0;
                    if (bKeepDefaults == true)
                    {
                        nVal = 1;
                    }
                    rk.SetValue("Keep Defaults", nVal);
                    rk.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to write key: {0}", e);
            }
        }

        /// <summary>
        /// Reads the flag from the current key. If that key is missing, it reads the flag from the
        /// path in keyToBeDeleted, copies it to the current key through WriteKeepDefaultsRegistry,
        /// and deletes that path. A missing value makes the unboxing cast throw and a non-int value
        /// throws InvalidCastException; both are caught, and false is returned.
        /// </summary>
        public Boolean ReadKeepDefaultsRegistry()
        {
            bool bRet = false;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\BELTAFEN Software Group LLC\\MitaTiaForExcel");
                if (rk != null)
                {
                    bRet = (int)rk.GetValue("Keep Defaults") == 1 ? true : false;
                    rk.Close();
                }
                else
                {
                    string keyToBeDeleted = "Software\\MitaTia LLC\\MitaTiaForExcel";
                    rk = Registry.CurrentUser.OpenSubKey(keyToBeDeleted);
                    if (rk != null)
                    {
                        bRet = (int)rk.GetValue("Keep Defaults") == 1 ? true : false;
                        WriteKeepDefaultsRegistry(bRet);
                        rk.Close();
                        // throwOnMissingSubKey is false, so a key that has already gone is
                        // ignored. Only the last level of the path is removed, and its parent keys
                        // remain.
                        Registry.CurrentUser.DeleteSubKey(keyToBeDeleted, false);
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to get key: {0}", e);
            }
            return bRet;
        }
    }
}

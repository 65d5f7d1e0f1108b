/*
 * Shows a historic-data setup dialog and then writes one block per chosen symbol into the active
 * worksheet, starting at the selected cell. All settings are read from the static
 * SetupHistoricData.setup. Each block has a symbol row with a description formula, a column-header
 * row, an optional key column, and a grid of RLTkHist formulas built from those settings.
 * GenerateKeyFormulas fills the shared keyFormulas list with date or date-time Excel formulas.
 * CreateExcelSheet then uses those formulas both as key-column contents and, wrapped in SYSDATE,
 * as the key argument of each data formula. Excel calculation is switched to manual while cells
 * are written and restored afterwards.
 */
namespace LorvoRix
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Excel = Microsoft.Office.Interop.Excel;

    #region Class chart
    //*========================================================================
    //--  CONCRETE CHART CLASS
    //*========================================================================
    class chart : BaseProduct
    {
        /// <summary>
        /// One dialog instance per chart, reused by every CreateWizard call and disposed in the
        /// finalizer.
        /// </summary>
        readonly SetupHistoricData dlg = new SetupHistoricData();
        /// <summary>
        /// Cleared for each symbol and refilled by GenerateKeyFormulas. Every entry starts with
        /// "=", and callers strip that character before nesting the formula inside SYSDATE.
        /// </summary>
        private List<string> keyFormulas = new List<string>();


        /// <summary>
        /// Clean-up
        /// </summary>
        ~chart()
        {
            dlg.Dispose();
        }

        /// <summary>
        /// Shows the historic data setup dialog.
        /// </summary>
        /// <param name="theExcelApp"></param>
        /// <returns></returns>
        public override bool CreateWizard(ref Excel._Application theExcelApp)
        {
            dlg.StartPosition = FormStartPosition.CenterParent;
            // Only an OK result returns true; cancelling or closing the dialog returns false.
            if (DialogResult.OK == dlg.ShowDialog())
                return true;

            return false;
        }

        /// <summary>
        /// Function to create Excel Sheet based on User Selection.
        /// </summary>
        /// <param name="theExcelApp"></param>
        /// <returns></returns>
        public override bool CreateExcelSheet(ref Excel._Application theExcelApp)
        {
            // create a strong reference to Active Worksheet.
            Excel.Worksheet _wsheet = theExcelApp.ActiveSheet as Excel.Worksheet;
            // The "as" cast yields null when the active sheet is not a worksheet, for example a
            // chart sheet. Nothing is written in that case.
            if (null == _wsheet)
                return false;

            // The previous mode is restored after the try/catch, so it comes back on both the
            // success path and the error path.
            Excel.XlCalculation _prevCalcState = theExcelApp.Calculation;
            theExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual; // Manual;

            bool bRetVal = true;

            try
            {
                //-- A1 ref style for entire excel worksheet --//
                theExcelApp.ReferenceStyle = Excel.XlReferenceStyle.xlA1;

                // Row and Column of a multi-cell selection refer to its top-left cell. That cell
                // anchors the first symbol block, and the anchor moves after each block.
                Excel.Range _oSelCell = theExcelApp.Selection as Excel.Range;
                int selCellRow = _oSelCell.Row;
                int selCellColumn = _oSelCell.Column;

                // When the end day is today, the formula gets the literal "\"0\"". Otherwise it
                // gets SYSDATE(DATE(year,month,day)) built from EndDay.
                String sTodayText = "0";
                if (DateTime.Today.Day != SetupHistoricData.setup.EndDay.Day || DateTime.Today.Month != SetupHistoricData.setup.EndDay.Month || DateTime.Today.Year != SetupHistoricData.setup.EndDay.Year)
                    sTodayText = String.Format("SYSDATE(DATE({0},{1},{2}))", SetupHistoricData.setup.EndDay.Year, SetupHistoricData.setup.EndDay.Month, SetupHistoricData.setup.EndDay.Day);
                else
                    sTodayText = "\"0\"";

                // A date-bounded request passes a SYSDATE(DATE(...)) call for StartDay. Otherwise
                // DaysBack is passed as a quoted count, so 5 becomes "\"5\"".
                string sDaysBack = "0";
                if (SetupHistoricData.setup.bDateBound)
                    sDaysBack = String.Format("SYSDATE(DATE({0},{1},{2}))", SetupHistoricData.setup.StartDay.Year, SetupHistoricData.setup.StartDay.Month, SetupHistoricData.setup.StartDay.Day);
                else
                    sDaysBack = string.Format("\"{0}\"", SetupHistoricData.setup.DaysBack);

                //data range parameter AND period parameter
                string sStartTime = String.Format("{0}:{1}", SetupHistoricData.setup.StartTime.Hour, SetupHistoricData.setup.StartTime.Minute);
                // Hour and minute are not zero-padded, so 9:30 gives "9:30" and 16:05 gives
                // "16:5".
                string sEndTime = String.Format("{0}:{1}", SetupHistoricData.setup.EndTime.Hour, SetupHistoricData.setup.EndTime.Minute);
                // The row padding below inspects only the first character of this string.
                string sPeriod = String.Format("{0}{1}", SetupHistoricData.setup.DataPeriod, SetupHistoricData.setup.BarIntervals);
                // Eight comma-separated arguments shared by every RLTkHist formula. All are quoted
                // except sDaysBack, which may already be a SYSDATE call.
                string sProsessDataParm = String.Format("\"{0}\", {1}, \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\", \"{7}\"",
                                                        SetupHistoricData.setup.RowsToShow, sDaysBack, SetupHistoricData.setup.StartBarAtOpen, SetupHistoricData.setup.ExcludeBarsWithNoVolume, SetupHistoricData.setup.doTimeBound, sStartTime, sEndTime, SetupHistoricData.setup.bShowPrePostData);

                int DataColsCount = 0;

                // Populate the Selected SYMBOLs in the markee list
                foreach (string sSymbol in SetupHistoricData.setup.SymbolList)
                {
                    // data locals
                    keyFormulas.Clear();
                    DataColsCount = SetupHistoricData.setup.ColumnList.Count;
                    //========== Create Header Record consisting "Symbol" picked up by the end-user ========//

                    Excel.Range _symbolHeader = _wsheet.get_Range((Excel.Range)_wsheet.Cells[selCellRow, selCellColumn], (Excel.Range)_wsheet.Cells[selCellRow + 1, selCellColumn + DataColsCount + 1]);

                    _symbolHeader.Font.Bold = true; // bold
                    _symbolHeader.Font.Italic = true; // italic
                    _symbolHeader.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    // The symbol row holds "Symbol:" at the anchor, the symbol one column right,
                    // and its description formula one column further.
                    _wsheet.Cells[selCellRow, selCellColumn] = "Symbol:";

                    int iSymbRow = selCellRow;
                    int iSymbCol = selCellColumn + 1;
                    _wsheet.Cells[iSymbRow, iSymbCol] = sSymbol;
                    string refSymb;
                    // With cell references, formulas point at the symbol cell in R1C1 form, so row
                    // 3, column 2 gives "R3C2". Otherwise the symbol is embedded as a quoted
                    // literal.
                    if (SetupHistoricData.setup.bUseCellReference)
                        refSymb = String.Format("R{0}C{1}", iSymbRow, iSymbCol);
                    else
                        refSymb = String.Format("\"{0}\"", sSymbol);
                    _wsheet.Cells[iSymbRow, iSymbCol + 1] = String.Format("=RLTKData({0},\"SYMBOL_DESC\")", refSymb);

                    //========== Column header row and key/data base column ========//
                    int iColHeaderRow = iSymbRow + 1;
                    // Starts at the anchor column. It becomes the first data column and moves one
                    // column right when a key column is shown.
                    int iColMarkeeKeyBase = iSymbCol - 1;

                    // data/key total rows:
                    int iRowsToShow = SetupHistoricData.setup.RowsToShow;

                    // Adds 10 extra rows when fewer than nTotalRawRows rows are requested and the
                    // period string starts with 'T'. For example, 20 requested rows become 30 rows
                    // of keys and formulas.
                    if (SetupHistoricData.setup.RowsToShow < SetupHistoricData.setup.nTotalRawRows)
                        if (sPeriod[0] == 'T')// Intraday
                            iRowsToShow = iRowsToShow + 10; // pad more rows to insure match for cell formulae                      

                    // -1 means no DATE or TIME column was found, so the matching number format is
                    // skipped.
                    int iKeyDataCol1 = -1;
                    int iKeyDataCol2 = -1;
                    // Zero means no key column was written; the date formatting of the key column
                    // tests this.
                    int iKeyCol = 0;
                    // Date keys are generated by GenerateKeyFormulas; Bar Number keys need no generated formulas.

                    if (SetupHistoricData.setup.DataKey != "Bar Number")
                        GenerateKeyFormulas(iRowsToShow);

                    // The key column takes the anchor column under a "Key" header, and the data
                    // columns shift one column right.
                    if (SetupHistoricData.setup.bShowBarNumbers)
                    {
                        // Whether to show bar number as key or not, the key need to present for formulas
                        // This section also take care of the formatting requirement for key data column
                        iKeyCol = iColMarkeeKeyBase;
                        _wsheet.Cells[iColHeaderRow, iKeyCol] = "Key";

                        // Bar-number keys are plain integers. Descending order writes N down to 1,
                        // so 3 rows give 3, 2, 1. Ascending order writes 1 up to N.
                        if (0 == SetupHistoricData.setup.DataKey.CompareTo("Bar Number"))
                        {
                            // Click & Go specialty
                            if (0 == SetupHistoricData.setup.SortKey.CompareTo("Descending Order"))
                            {
                                int iCount = 1;
                                for (int i = iRowsToShow; i > 0; i--)
                                {
                                    _wsheet.Cells[iColHeaderRow + iCount, iKeyCol] = i;
                                    iCount++;
                                }
                            }
                            else
                            {
                                for (int i = 1; i <= iRowsToShow; i++)
                                {
                                    _wsheet.Cells[iColHeaderRow + i, iKeyCol] = i;
                                }
                            }
                        }
                        else
                        {
                            // keyFormulas contains the list of date keys
                            if (0 == SetupHistoricData.setup.SortKey.CompareTo("Descending Order"))
                            {
                                int iCount = 1;
                                // Descending order reverses the generated list, so the last
                                // generated key is at the top.
                                for (int i = keyFormulas.Count - 1; i >= 0; i--)
                                {
                                    _wsheet.Cells[iColHeaderRow + iCount, iKeyCol] = keyFormulas[i];
                                    iCount++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < keyFormulas.Count; i++)
                                {
                                    _wsheet.Cells[iColHeaderRow + i + 1, iKeyCol] = keyFormulas[i];
                                }
                            }
                        }

                        // Set up the Base col for following data columns...
                        iColMarkeeKeyBase = iKeyCol + 1;
                    }

                    // Header names are compared in upper case, so "Date" and "date" both mark the
                    // date column for formatting.
                    for (int i = 0; i < SetupHistoricData.setup.ColumnList.Count; i++)
                    {
                        string sCurrColName = SetupHistoricData.setup.ColumnList[i].ToUpper();
                        if (sCurrColName == "DATE")
                            iKeyDataCol1 = iColMarkeeKeyBase + i;
                        else if (sCurrColName == "TIME")
                            iKeyDataCol2 = iColMarkeeKeyBase + i;

                        _wsheet.Cells[iColHeaderRow, iColMarkeeKeyBase + i] = SetupHistoricData.setup.ColumnList[i];
                    }

                    // ---------------- HISTORIC DATA KEY (DATE) and DATA COLUMN -------------------//

                    int iLastMarkeeRow = iColHeaderRow + iRowsToShow;
                    // For example, a header row of 4 with 20 rows gives a last row of 24. Three
                    // data columns starting at column 3 give a last column of 5.
                    int iLastMarkeeColumn = iColMarkeeKeyBase + DataColsCount - 1;

                    // With a key column and cell references, one formula is assigned to the whole
                    // data block. Excel adjusts the relative parts for each cell: R{header}C picks
                    // the header in the same column, and RC{key} picks the key in the same row.
                    if (SetupHistoricData.setup.bShowBarNumbers && SetupHistoricData.setup.bUseCellReference)
                    {
                        string refKeyCol = String.Format("R{0}C", iColHeaderRow);
                        string refKeyRow = String.Format("RC{0}", iKeyCol);
                        _wsheet.get_Range(_wsheet.Cells[iColHeaderRow + 1, iColMarkeeKeyBase], _wsheet.Cells[iLastMarkeeRow, iLastMarkeeColumn]).Formula =
                                   String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, {4}, {5})", refSymb, refKeyCol, sPeriod, sTodayText, refKeyRow, sProsessDataParm);
                    }
                    else if (SetupHistoricData.setup.bUseCellReference)
                    {
                        // Without a key column, each row gets its own formula. The key argument is
                        // taken from keyFormulas where an entry exists, and otherwise is the row's
                        // bar index as a quoted string.
                        string refKeyCol = String.Format("R{0}C", iColHeaderRow);
                        if (0 == SetupHistoricData.setup.SortKey.CompareTo("Descending Order"))
                        {
                            // Descending order gives the top data row the highest index,
                            // iRowsToShow, and counts down to 1.
                            int iCount = 1;
                            for (int i = iRowsToShow; i > 0; i--)
                            {
                                Excel.Range cellRange = _wsheet.get_Range(_wsheet.Cells[iColHeaderRow + iCount, iColMarkeeKeyBase], _wsheet.Cells[iColHeaderRow + iCount, iLastMarkeeColumn]);
                                // keyFormulas is empty when the data key is Bar Number, so every
                                // row then falls through to the quoted index.
                                if (i <= keyFormulas.Count) // It comes with = sign
                                    {
                                    // Dropping the leading "=" lets the key formula be nested, so
                                    // "=TODAY()" becomes "SYSDATE(TODAY())".
                                    string keyDate = "SYSDATE(" + keyFormulas[i - 1].Substring(1) + ")";
                                    cellRange.Formula = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, {4}, {5})",
                                                                               refSymb, refKeyCol, sPeriod, sTodayText, keyDate, sProsessDataParm);
                                }
                                else
                                    {
                                    cellRange.Formula = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, \"{4}\", {5})",
                                                                               refSymb, refKeyCol, sPeriod, sTodayText, i, sProsessDataParm);
                                }
                                iCount = iCount + 1;
                            }
                        }
                        else
                        {
                            for (int i = 1; i <= iRowsToShow; ++i)
                            {
                                Excel.Range cellRange = _wsheet.get_Range(_wsheet.Cells[iColHeaderRow + i, iColMarkeeKeyBase], _wsheet.Cells[iColHeaderRow + i, iLastMarkeeColumn]);
                                if (i <= keyFormulas.Count) // It comes with = sign
                                {
                                    string keyDate = "SYSDATE(" + keyFormulas[i - 1].Substring(1) + ")";
                                    cellRange.Formula = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, {4}, {5})",
                                                                               refSymb, refKeyCol, sPeriod, sTodayText, keyDate, sProsessDataParm);
                                }
                                else
                                {
                                    cellRange.Formula = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, \"{4}\", {5})",
                                                                               refSymb, refKeyCol, sPeriod, sTodayText, i, sProsessDataParm);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without cell references, each cell gets its own formula. The column name
                        // is embedded as a quoted literal instead of a header reference, and the
                        // outer loop walks the data columns.
                        for (int i = 0; i < DataColsCount; i++)
                        {
                            string refDataCol = string.Format("\"{0}\"", SetupHistoricData.setup.ColumnList[i]);
                            // Click & Go specialty
                            if (0 == SetupHistoricData.setup.SortKey.CompareTo("Descending Order"))
                            {
                                int iCount = 1;
                                for (int j = iRowsToShow; j > 0; j--)
                                {
                                    // Same key rule as the row-wise case: a generated date key
                                    // where one exists, otherwise the quoted bar index.
                                    if (j <= keyFormulas.Count)
                                    {
                                        string keyDate = "SYSDATE(" + keyFormulas[j - 1].Substring(1) + ")";
                                        _wsheet.Cells[iColHeaderRow + iCount, iColMarkeeKeyBase + i] = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, {4}, {5})",
                                                      refSymb, refDataCol, sPeriod, sTodayText, keyDate, sProsessDataParm);
                                    }
                                    else
                                    {
                                        _wsheet.Cells[iColHeaderRow + iCount, iColMarkeeKeyBase + i] = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, \"{4}\", {5})",
                                                      refSymb, refDataCol, sPeriod, sTodayText, j, sProsessDataParm);
                                    }
                                    iCount = iCount + 1;
                                }
                            }
                            else
                            {
                                for (int j = 1; j <= iRowsToShow; ++j)
                                {
                                    if (j <= keyFormulas.Count)
                                    {
                                        string keyDate = "SYSDATE(" + keyFormulas[j - 1].Substring(1) + ")";
                                        _wsheet.Cells[iColHeaderRow + j, iColMarkeeKeyBase + i] = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, {4}, {5})",
                                                 refSymb, refDataCol, sPeriod, sTodayText, keyDate, sProsessDataParm);
                                    }
                                    else
                                    {
                                        _wsheet.Cells[iColHeaderRow + j, iColMarkeeKeyBase + i] = String.Format("=RLTkHist({0}, {1}, \"{2}\", {3}, \"{4}\", {5})",
                                                 refSymb, refDataCol, sPeriod, sTodayText, j, sProsessDataParm);
                                    }
                                }
                            }
                        }
                    }

                    // Number formats cover only the data rows, from the row below the header to
                    // iLastMarkeeRow.
                    if (-1 != iKeyDataCol1)
                        _wsheet.get_Range(_wsheet.Cells[iColHeaderRow + 1, iKeyDataCol1], _wsheet.Cells[iLastMarkeeRow, iKeyDataCol1]).NumberFormat = "MM/DD/YYYY"; // Date

                    if (-1 != iKeyDataCol2)
                        _wsheet.get_Range(_wsheet.Cells[iColHeaderRow + 1, iKeyDataCol2], _wsheet.Cells[iLastMarkeeRow, iKeyDataCol2]).NumberFormat = "HH:MM"; // Time

                    // The key column gets a date format only when it holds generated date keys.
                    // Intraday keys also show the time.
                    if (0 != iKeyCol && SetupHistoricData.setup.bShowBarNumbers && SetupHistoricData.setup.DataKey != "Bar Number")
                    {
                        Excel.Range cellRange = _wsheet.get_Range(_wsheet.Cells[iColHeaderRow + 1, iKeyCol], _wsheet.Cells[iLastMarkeeRow, iKeyCol]);
                        if ("Intraday" == SetupHistoricData.setup.DataPeriod)
                            cellRange.NumberFormat = "MM/DD/YYYY HH:MM";
                        else
                            cellRange.NumberFormat = "MM/DD/YYYY";
                    }

                    // ------------ Reset the cell parameters from updating component -----------------//
                    //step down an additiional value of 2 so there is a space between markees
                    if (SetupHistoricData.setup.bOrientVerticle)
                    {
                        // The next block starts two rows below this one, leaving one blank row. A
                        // last row of 24 gives a new anchor row of 26.
                        selCellRow = iLastMarkeeRow + 2;
                    }
                    else
                    {
                        // Horizontal layout leaves one blank column before the next block.
                        selCellColumn = iLastMarkeeColumn + 2;
                    }
                }
            }
            catch (Exception excp)
            {
                // An exception stops all remaining symbols. Cells already written stay in place,
                // and the method reports false.
                MessageBox.Show(String.Format("Following error was encountered while populating the WorkSheet.\nPlease try again. \n{0}", excp.Message), RTExcelUIHelper.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                bRetVal = false;
            }

            // reset for data streaming
            theExcelApp.Calculation = _prevCalcState;

            return bRetVal;
        }

        /// <summary>
        /// This function is to generate (date part) key if in setup we have decided we need key EVEN DataKey selected as
        /// Bar Number.
        /// OR DataKey is NOT Bar Number which we know we need calculated Key from Date side
        /// </summary>
        /// <param name="nTotalRows"></param>
        public void GenerateKeyFormulas(int nTotalRows)
        {
            // Counts down in the relative daily, weekly and monthly branches, so the last row
            // lands on the current period.
            int iValidDays = nTotalRows;  // Remaining periods to count back from today
            // Days back from today for relative intraday keys. It is decremented on every day
            // rollover, and values of zero or below produce plain TODAY().
            int iShift = 0;
            string todayKeyframe, yesteradyKeyframe;
            DateTime dCurrTime = DateTime.Now, dKeyTime, dStartDate, dStartBarTime, dEndBarTime;
            bool doDateBound = false;

            DateTime dEDate = SetupHistoricData.setup.EndDay;

            // Intraday start date: StartDay when date-bounded, DaysBack - 1 days before EndDay
            // when EndDay is not today, and otherwise today moved back the same way. With DaysBack
            // 3 and EndDay today, keys start two days back, iShift is 2, and the first key is
            // "=TODAY()-2+TIME(h, m, 00)".
            if ("Intraday" == SetupHistoricData.setup.DataPeriod)
            {
                // Key value actually is calculated from StartDay. Now this DataKey value need to be relfect on setup.StartDate value
                // assiged from the UI.
                if (SetupHistoricData.setup.bDateBound)
                {
                    dStartDate = SetupHistoricData.setup.StartDay;
                }
                else if (SetupHistoricData.setup.EndDay != dCurrTime.Date)
                {
                    // An end day other than today forces absolute DATE keys, just as an explicit
                    // date bound does.
                    doDateBound = true;
                    // Because this is now lates - bar number, we only need go back till we face the start of the day
                    dStartDate = dEDate.AddDays(-(SetupHistoricData.setup.DaysBack - 1));
                }
                else
                {
                    dStartDate = dCurrTime;
                    // Because this is now lates - bar number, we only need go back till we face the start of the day
                    // If iRowsToShow = 1, we DON'T go back 
                    if (1 < SetupHistoricData.setup.DaysBack)
                    {
                        dStartDate = dStartDate.AddDays(-(SetupHistoricData.setup.DaysBack - 1));
                        iShift = (SetupHistoricData.setup.DaysBack - 1);
                    }
                }

                // The session window comes from the setup times when time-bounded, otherwise 9:30
                // to 16:00. Only the hour and minute of these values are used.
                if (SetupHistoricData.setup.doTimeBound)
                {
                    dEndBarTime = SetupHistoricData.setup.EndTime;
                    dStartBarTime = SetupHistoricData.setup.StartTime;
                }
                else
                {
                    dEndBarTime = new DateTime(dCurrTime.Year, dCurrTime.Month, dCurrTime.Day, 16, 0, 0);
                    dStartBarTime = new DateTime(dCurrTime.Year, dCurrTime.Month, dCurrTime.Day, 9, 30, 0);
                }

                dKeyTime = new DateTime(dStartDate.Year, dStartDate.Month, dStartDate.Day, dStartBarTime.Hour, dStartBarTime.Minute, 0);
                // When the first bar is not at the open and no time bound is set, the time
                // returned by setup.StartBar is used. It is moved back one bar interval when it
                // differs from the session start.
                if (!SetupHistoricData.setup.StartBarAtOpen && !SetupHistoricData.setup.doTimeBound)
                {
                    dKeyTime = SetupHistoricData.setup.StartBar(dKeyTime);
                    if (dKeyTime.Hour != dStartBarTime.Hour || dKeyTime.Minute != dStartBarTime.Minute)
                    {
                        dKeyTime = dKeyTime.AddMinutes(-SetupHistoricData.setup.BarIntervals);
                    }
                }

                // Emits one key per row and advances by BarIntervals minutes after each. Reaching
                // or passing the session end rolls to the next day at session start. With
                // 30-minute bars from 9:30 to 16:00, one day yields 13 keys (9:30 to 15:30) before
                // the rollover.
                for (int iCount = 1; iCount <= nTotalRows; ++iCount)
                {
                    if (0 < iShift)
                        yesteradyKeyframe = "=TODAY()-" + iShift.ToString();
                    else
                        yesteradyKeyframe = "=TODAY()";
                    // Bounded requests use absolute DATE plus TIME. Unbounded requests use TODAY
                    // offsets, so the keys move along with the workbook's current date.
                    if (SetupHistoricData.setup.bDateBound || doDateBound)
                        todayKeyframe = "=DATE(" + dKeyTime.Year.ToString() + "," + dKeyTime.Month.ToString() + "," + dKeyTime.Day.ToString() + ")+TIME(" + dKeyTime.Hour.ToString() + ", " + dKeyTime.Minute.ToString() + ", 00)";
                    else
                        todayKeyframe = yesteradyKeyframe + "+TIME(" + dKeyTime.Hour.ToString() + ", " + dKeyTime.Minute.ToString() + ", 00)";

                    keyFormulas.Add(todayKeyframe);

                    dKeyTime = dKeyTime.AddMinutes(SetupHistoricData.setup.BarIntervals);
                    if (dKeyTime.Hour > dEndBarTime.Hour || (dKeyTime.Hour == dEndBarTime.Hour && dKeyTime.Minute >= dEndBarTime.Minute))
                    {
                        dKeyTime = dKeyTime.AddDays(1);
                        iShift--;
                        dKeyTime = new DateTime(dKeyTime.Year, dKeyTime.Month, dKeyTime.Day, dStartBarTime.Hour, dStartBarTime.Minute, 0);
                        if (!SetupHistoricData.setup.doTimeBound && !SetupHistoricData.setup.StartBarAtOpen)
                        {
                            dKeyTime = SetupHistoricData.setup.StartBar(dKeyTime);
                            if (dKeyTime.Hour != dStartBarTime.Hour || dKeyTime.Minute != dStartBarTime.Minute)
                            {
                                dKeyTime = dKeyTime.AddMinutes(-SetupHistoricData.setup.BarIntervals);
                            }
                        }
                    }
                }
            }
            else // Weekly, Daily, Monthly
            {
                // Key value actually is calculated from StartDay. Now this DataKey value need to be relfect on setup.StartDate value
                // assiged from the UI.
                if (SetupHistoricData.setup.bDateBound)
                {
                    dStartBarTime = SetupHistoricData.setup.StartDay;
                }
                else if (SetupHistoricData.setup.EndDay != dCurrTime.Date)
                {
                    // The unbounded start moves back from EndDay by DaysBack weeks, by DaysBack
                    // months, or by DaysBack - 1 days, depending on the period.
                    doDateBound = true;
                    // Because this is lates - bar number, we only need go back till we face the start of the day
                    if (0 == SetupHistoricData.setup.DataPeriod.CompareTo("Weekly"))
                        dStartBarTime = dEDate.AddDays(-(SetupHistoricData.setup.DaysBack * 7));
                    else if (0 == SetupHistoricData.setup.DataPeriod.CompareTo("Monthly"))
                        // The case like End Date 6/01/2011, back 10 months, should go 10 whole month and also get value from 6/01/2011
                        dStartBarTime = dEDate.AddMonths(-(SetupHistoricData.setup.DaysBack));
                    else
                        dStartBarTime = dEDate.AddDays(-(SetupHistoricData.setup.DaysBack - 1));
                }
                else
                {
                    // No time override, this only pertain to search for key value which in this situation
                    // DaysBack should be 1 and the value is take from current day.
                    dStartBarTime = dCurrTime;
                }

                // Exact EndDate always get the lates value... This is NOT intraday case so this value will only impact WEEK or MOTH process
                if (SetupHistoricData.setup.bDateBound || doDateBound)
                {
                    // Bounded weekly keys start on the first Sunday on or after the start, since
                    // DayOfWeek 0 is Sunday. Monthly keys start on the first day-1 date on or
                    // after the start.
                    if (0 == SetupHistoricData.setup.DataPeriod.CompareTo("Weekly"))
                    {
                        while (0 != (int)dStartBarTime.DayOfWeek) //Sunday = 0
                            dStartBarTime = dStartBarTime.AddDays(1);
                    }

                    else if (0 == SetupHistoricData.setup.DataPeriod.CompareTo("Monthly"))
                    {
                        while (1 != dStartBarTime.Day) dStartBarTime = dStartBarTime.AddDays(1);
                    }
                }

                dKeyTime = new DateTime(dStartBarTime.Year, dStartBarTime.Month, dStartBarTime.Day, 0, 0, 0);
                // Bounded keys are absolute dates that step by one month, week or day. Unbounded
                // keys count back from today so the final row is the current period. Three daily
                // rows give "=TODAY()-2", "=TODAY()-1" and "=TODAY()".
                for (int iCount = 1; iCount <= nTotalRows; ++iCount)
                {
                    // Monthly Case first ----------
                    if (0 == SetupHistoricData.setup.DataPeriod.CompareTo("Monthly"))
                    {
                        if (SetupHistoricData.setup.bDateBound || doDateBound)
                        {
                            todayKeyframe = "=DATE(" + dKeyTime.Year.ToString() + "," + dKeyTime.Month.ToString() + "," + dKeyTime.Day.ToString() + ")";
                            dKeyTime = dKeyTime.AddMonths(1);

                        }
                        else if (iCount == nTotalRows)
                            todayKeyframe = "=DATE(YEAR(TODAY()),MONTH(TODAY()),1)";
                        else
                        {
                            iValidDays -= 1;
                            // Excel's DATE rolls a month number below 1 into the previous year, so
                            // the subtraction can cross year boundaries.
                            todayKeyframe = "=DATE(YEAR(TODAY()),MONTH(TODAY())-" + iValidDays.ToString() + ",1)";
                        }
                    }

                    // Weekly Case --------
                    else if (0 == SetupHistoricData.setup.DataPeriod.CompareTo("Weekly"))
                    {
                        if (SetupHistoricData.setup.bDateBound || doDateBound)
                        {
                            todayKeyframe = "=DATE(" + dKeyTime.Year.ToString() + "," + dKeyTime.Month.ToString() + "," + dKeyTime.Day.ToString() + ")";
                            dKeyTime = dKeyTime.AddDays(7);

                        }
                        else if (iCount == nTotalRows)
                            todayKeyframe = "=TODAY()-WEEKDAY(TODAY())+1";  // Get Sunday of this week   
                        else
                        {
                            iValidDays -= 1;
                            // TODAY()-WEEKDAY(TODAY())+1 is this week's Sunday under WEEKDAY's
                            // default numbering. Each earlier row subtracts another 7 days.
                            todayKeyframe = "=TODAY()-WEEKDAY(TODAY())+1-" + (iValidDays * 7).ToString(); //Get Sunday
                        }
                    }

                    // All other time frame ----------
                    else
                    {
                        if (SetupHistoricData.setup.bDateBound || doDateBound)
                        {
                            todayKeyframe = "=DATE(" + dKeyTime.Year.ToString() + "," + dKeyTime.Month.ToString() + "," + dKeyTime.Day.ToString() + ")";
                            dKeyTime = dKeyTime.AddDays(1);
                        }
                        else if (iCount == nTotalRows)
                            todayKeyframe = "=TODAY()";
                        else
                        {
                            iValidDays -= 1;
                            todayKeyframe = "=TODAY()-" + iValidDays.ToString();
                        }
                    }

                    keyFormulas.Add(todayKeyframe);
                }
            }
        }
    }
    #endregion
}

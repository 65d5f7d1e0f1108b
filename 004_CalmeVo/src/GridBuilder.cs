/*
 * Builds a formatted grid on an Excel worksheet from choices made in a setup dialog, filling cells
 * with input defaults, drop-down lists and RTD formulas. The public DoSetupGrid checks that the
 * data cache is started and shows the dialog. On OK it runs SetupFromDialog inside a wrapper that
 * switches Excel to manual calculation and back. SetupFromDialog writes the label rows, the two
 * header rows, optional VBA-backed buttons and then the data rows, passing each step the row
 * offsets reported by the earlier ones. Instance fields carry state between steps: firstOutputCol,
 * IsSameAccount and _everReported.
 */
namespace CalmeVo {
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using System;

  using Microsoft.Office.Interop.Excel;

  using CalmeVo.Cache;
  using CalmeVo.SetupForm;


  public class GridBuilder {
    public GridBuilder() {
      _ordLst = new OrderList();
    }
    public OrderList OrdLst { get { return _ordLst; } }

    #region publics
    /// <summary>
    /// Returns without touching the sheet when the cache has not started or the dialog is not
    /// closed with OK. The anonymous delegate captures dlg, so its settings are read while the grid
    /// is written.
    /// </summary>
    public void DoSetupGrid(Range rg, GridType gt) {
      if (!DataCache.Started) {
        Popper.Error("Must Start data before using grid builder.");
        return;
      }
      GridSetupForm dlg = new GridSetupForm(gt);
      dlg.StartPosition = FormStartPosition.CenterParent;
      if (dlg.ShowDialog() == DialogResult.OK) {
        DoSetupGrid(
          rg,
          delegate(Range rg2) {
            SetupFromDialog(rg2, dlg);
          }
        );
      }
    }
    #endregion publics

    #region privates

    /// <summary>
    /// Callback that the private DoSetupGrid runs with the target range after Excel has been
    /// switched to manual calculation.
    /// </summary>
    delegate void fnSetup(Range rg);
    private OrderList _ordLst = null;
    /// <summary>
    /// Set from dlg.SingleAccount at the start of WriteGridRows. When it is true,
    /// GetAccountsForDropDown appends "All" after the length limit has been applied, so that entry
    /// is not counted against the limit.
    /// </summary>
    private bool IsSameAccount = false;
    /// <summary>
    /// Once the account-limit warning has been shown, this stays true for the life of the builder,
    /// so later grids built by the same instance do not repeat the message.
    /// </summary>
    private bool _everReported = false;
    /// <summary>
    /// Fill colors: header for the label row, input for editable columns, key for the first RTD
    /// column and output for the later RTD columns.
    /// </summary>
    private Color _headerColor = Color.SlateGray;
    private Color _inputColor = Color.DarkSeaGreen;
    private Color _outputColor = Color.CadetBlue;
    private Color _keyColor = Color.LightBlue;
    /// <summary>
    /// Stays true until WriteGridHeaders has passed the first RTD column, and Clr reads it to
    /// choose between the key and output colors.
    /// </summary>
    bool firstOutputCol = true;

    /// <summary>
    /// The value goes through string.Format, so formulas pass their parts as format items. A single
    /// string argument with no args also resolves to this overload, not the string[] one.
    /// </summary>
    private void Set(Worksheet sh, int r, int c, string fmt, params object[] args) {
      string cellValue = string.Format(fmt, args);
      sh.Cells[r, c].Value = cellValue;
      sh.Cells[r, c].Font.Size = 10;
    }

    private void Clr(Worksheet sh, int r, int c, Color clr) {
      sh.Cells[r, c].Interior.Color = clr;
    }

    /// <summary>
    /// Non-RTD columns are inputs. Among RTD columns, only one reached while firstOutputCol is
    /// still true gets the key color.
    /// </summary>
    private void Clr(Worksheet sh, int r, int c, GridCol it) {
      if (it.IsRtd) {
        if (firstOutputCol) {
          sh.Cells[r, c].Interior.Color = _keyColor;
          return;
        }
        sh.Cells[r, c].Interior.Color = _outputColor;
        return;
      }
      sh.Cells[r, c].Interior.Color = _inputColor;
      return;
    }
    /// <summary>
    /// A null or empty list clears the cell, and a single value is written as is. Two or more
    /// values become an in-cell list validation built from the comma-joined values, with the first
    /// value preselected.
    /// </summary>
    private void Set(Worksheet sh, int r, int c, string[] values) {
      if (values == null || values.Length == 0) {
        sh.Cells[r, c].Value = "";
      } else if (values.Length == 1) {
        sh.Cells[r, c].Value = values[0];
      } else {
        // legal values..
        Validation valid = sh.Cells[r, c].Validation;
        // Removes any earlier rule on the cell first, so the new list replaces one left there by
        // an earlier grid.
        valid.Delete();
        valid.Add(
          XlDVType.xlValidateList,
          XlDVAlertStyle.xlValidAlertStop,
          XlFormatConditionOperator.xlBetween,
          string.Join(",", values),
          Type.Missing
        );

        valid.IgnoreBlank = true;
        valid.InCellDropdown = true;

        valid.InputTitle = "Select Value";
        valid.ErrorTitle = "Illegal Value";
        valid.InputMessage = "";
        valid.ErrorMessage = @"This cell is restricted to the drop-down values shown.  To disable the restriction, use the 'Data... Validation' tool in the ribbon bar.";
        valid.ShowInput = true;
        valid.ShowError = true;
        sh.Cells[r, c].Value = values[0];
      }
    }
    /// <summary>
    /// Only quantity, price, balance and quote fields get a number format and right alignment.
    /// Counts show whole numbers with separators (1234567 as 1,234,567), and prices show two
    /// decimals. Every other field only gets the 10-point font.
    /// </summary>
    private void Format(Worksheet sh, int r, int c, FieldId field) {
      sh.Cells[r, c].Font.Size = 10;
      switch (field) {
      case FieldId.OrdVolume:
      case FieldId.OrdVolumeTraded:
      case FieldId.OrdLeaves:
      case FieldId.PosPos:
        sh.Cells[r, c].NumberFormat = "#,##0";
        sh.Cells[r, c].HorizontalAlignment = Constants.xlRight;
        break;
      case FieldId.OrdStopPrice:
        sh.Cells[r, c].NumberFormat = "#,##0.00";
        sh.Cells[r, c].HorizontalAlignment = Constants.xlRight;
        break;
      case FieldId.PosAvgPrc:
      case FieldId.OrdPrice:
      case FieldId.BalBalance:
        sh.Cells[r, c].NumberFormat = "#,##0.00";
        sh.Cells[r, c].HorizontalAlignment = Constants.xlRight;
        break;
      case FieldId.LqLast:
      case FieldId.LqNetChange:
      case FieldId.LqClose:
        sh.Cells[r, c].NumberFormat = "#,##0.00";
        sh.Cells[r, c].HorizontalAlignment = Constants.xlRight;
        break;
      }
    }
    /// <summary>
    /// Calculation is restored in finally, so it returns to automatic even when the writer throws.
    /// Errors are shown to the user and not rethrown. A range with no worksheet returns before
    /// calculation is changed.
    /// </summary>
    private void DoSetupGrid(Range rg, fnSetup fn) {
      Microsoft.Office.Interop.Excel.Application xl = rg.Application;
      Worksheet sh = rg.Worksheet;
      if (sh == null) {
        return;
      }
      try {
        xl.Calculation = XlCalculation.xlCalculationManual;
        xl.ReferenceStyle = XlReferenceStyle.xlA1;
        fn(rg);
      } catch (Exception ex) {
        Popper.Error("Following error was encountered while populating the WorkSheet.\nPlease try again. \n{0}", ex.Message);
      } finally {
        xl.Calculation = XlCalculation.xlCalculationAutomatic;
      }
    }
    /// <summary>
    /// Converts a 1-based column number to letters. For example, 1 gives "A" and 26 gives "Z". For
    /// 27, (27-1)/26 = 1 and (27-1)%26 = 0, which gives "AA". Results have at most two letters, and
    /// 702 gives "ZZ".
    /// </summary>
    public static string ToColString(int col) {
      int a = (col - 1) / 26;
      int b = (col - 1) % 26;
      if (a == 0) {
        return string.Format("{0}", (char)('A' + b));
      } else {
        return string.Format("{0}{1}", (char)('A' + a - 1), (char)('A' + b));
      }
    }

    /// <summary>
    /// Takes accounts in order until the comma-joined list would reach 255 characters, counting
    /// each name plus one separator. With ten-character names each adds 11, so 23 fit (253) and the
    /// 24th would give 264, which ends the loop. The warning reports i, or i - 1 when
    /// allowAllAccounts is set.
    /// </summary>
    private string[] GetAccountsForDropDown(bool allowAllAccounts, bool warn) {
      string[] accountsAvailable = DataCache.Instance.GetAccounts(allowAllAccounts);
      var listAcctsToReturn = new List<string>();
      int dataValidationLength = 0;
      for (int i = 0; i < accountsAvailable.Length; ++i) {
        if (dataValidationLength + accountsAvailable[i].Length + 1 >= 255) {
          if (warn && !_everReported) {
            Popper.Error("Due to Microsoft Excel® limitations, only the first {0} of your accounts will be shown in auto-generated drop down lists.  " +
                "To work around this, you can modify your spreadsheet to remove data validation or to refer to a list of accounts that you construct on another sheet.",
                allowAllAccounts ? i - 1 : i);
            _everReported = true;
          }
          break;
        }
        listAcctsToReturn.Add(accountsAvailable[i]);
        dataValidationLength += accountsAvailable[i].Length + 1;
      }
      if (IsSameAccount) {
        listAcctsToReturn.Add("All");
      }
      return listAcctsToReturn.ToArray();
    }

    private void SetupFromDialog(Range rg, GridSetupForm dlg) {
      Worksheet sh = rg.Worksheet;
      int r0 = rg.Row;
      int c0 = rg.Column;
      bool putArInSymbolCol = false;
      string[] symbols;
      // Balance grids get one row per account, and id grids get numRows rows numbered by formula.
      if (dlg.IsBalance) {
        symbols = DataCache.Instance.GetAccounts(false);
      } else if (dlg.IsById) {
        // Each later row adds one to the cell above it in the first grid column, with the column
        // fixed by $. Id grids never get the order header row, so data starts at r0 + 3. With c0 =
        // 2 and r0 = 5, row 8 holds 1 and row 9 gets "=$B8 + 1".
        int numRows = dlg.NumRows;
        symbols = new string[numRows];
        symbols[0] = "1";
        for (int j = 1; j < numRows; ++j) {
          symbols[j] = string.Format("=${0}{1} + 1", ToColString(c0), r0 + 3 + j - 1);
        }
      } else {
        // Other grids start with three sample symbols. Order and position grids put them in the
        // symbol column instead of the first column.
        symbols = new string[] {
            @"IBM",
            "F",
            @"CME"
            };
        putArInSymbolCol = dlg.IsOrder | dlg.IsPosition;
      }
      // Item j of this list is written at worksheet column c0 + j by both the header writer and
      // the row writer.
      List<GridCol> cols = GridCol.GetColumns(dlg.SelectedGroups.ToArray(), dlg.IsById);

      bool includeSubmitHeader = false, includeStatusHeader = false;
      // The "Order Entry"/"Order Status" row is only possible for order grids that are not keyed
      // by id. It moves the headers and data down by one row.
      if (dlg.IsOrder && !dlg.IsById) {
        includeSubmitHeader = dlg.IsSubmit;
        includeStatusHeader = dlg.IsStatus;
      }
      int numLabelRows;
      WriteGridLabel(sh, r0, c0, dlg.GridLabel, cols.Count, out numLabelRows, includeSubmitHeader, includeStatusHeader);

      int numHeaderRows;
      WriteGridHeaders(sh, r0 + numLabelRows, c0, cols, out numHeaderRows);

      // The buttons' VBA refers to the schema row and the first data row, so this step needs the
      // row counts from the label and header writers.
      if (dlg.IsSubmit) {
        Microsoft.Office.Interop.Excel.Workbook xl = rg.Application.ActiveWorkbook;
        WriteGridButtons(xl, sh, r0, c0, numLabelRows + numHeaderRows);
      }

      WriteGridRows(dlg,
                    symbols,
                    c0,
                    r0,
                    sh,
                    cols,
                    putArInSymbolCol,
                    numLabelRows + numHeaderRows);
      // Autofits from the row below the label through the data, including one column past the
      // grid's right edge.
      sh.Range[sh.Cells[r0 + 1, c0], sh.Cells[r0 + 1 + symbols.Length, c0 + cols.Count]].Columns.AutoFit();

    }

    /// <summary>
    /// hdr1 is the last header row, which holds the numeric field ids, and dat0 is the first data
    /// row. The scan records the worksheet column of each field that the formulas reference. A
    /// value of 0 means the field is absent, and when several PosSymbol conditions match, the
    /// rightmost column wins.
    /// </summary>
    private void WriteGridRows(GridSetupForm dlg, string[] ar, int c0, int r0, Worksheet sh, List<GridCol> br, bool putArInSymbolCol, int numHeaderRows) {
      int hdr1 = r0 + numHeaderRows - 1;
      int dat0 = r0 + numHeaderRows;
      int subAccountCol = 0;
      int posAccountCol = 0;
      int posSymbolCol = 0; // sub or pos
      int buyOrSellCol = 0;
      int tagCol = 0;
      int orderIdCol = 0;
      for (int c = 0; c < br.Count; ++c) {
        if (br[c].Id == FieldId.SubAccount) {
          subAccountCol = c0 + c;
        }
        if (br[c].Id == FieldId.PosAccount) {
          posAccountCol = c0 + c;
        }
        if ((br[c].Id == FieldId.PosSymbol) && (br[c].Group == FieldIdGroup.Sub)) {
          posSymbolCol = c0 + c;
        }
        if ((br[c].Id == FieldId.PosSymbol) && ((br[c].Group == FieldIdGroup.Sub) || (br[c].Group == FieldIdGroup.Pos))) {
          posSymbolCol = c0 + c;
        }
        if ((br[c].Id == FieldId.OrdSide) && (br[c].Group == FieldIdGroup.Sub)) {
          buyOrSellCol = c0 + c;
        }
        if ((br[c].Id == FieldId.OrdTag) && (br[c].Group == FieldIdGroup.Sub)) {
          tagCol = c0 + c;
        }
        if (br[c].Id == FieldId.OrdId) {
          orderIdCol = c0 + c;
        }
        if ((br[c].Id == FieldId.PosSymbol) && (br[c].Group == FieldIdGroup.Ord) && dlg.IsOrder && !dlg.IsSubmit) {
          posSymbolCol = c0 + c;
        }
      }

      // With a single account, or fewer than two accounts in the cache, account cells below the
      // first data row are formulas pointing at the first row's account cell.
      bool forceBlank = dlg.SingleAccount | (DataCache.Instance.GetAccounts(false).Length < 2);
      IsSameAccount = dlg.SingleAccount;
      for (int cnt = 0; cnt < ar.Length; ++cnt) {
        //  RTD functions operate off of the symbol that's in the Symbol input field
        string symbolCell = string.Format("RC{0}", putArInSymbolCol ? posSymbolCol : c0);

        int curRow = dat0 + cnt;
        string dispNameCell = symbolCell;
        for (int c = 0; c < br.Count; ++c) {
          int col = c0 + c;
          GridCol pr = br[c];
          FieldId id = pr.Id;
          // Points at this column's cell in the field-id header row, so each formula passes its
          // own field id.
          string idCell = string.Format("R{0}C", hdr1);

          // Columns at or right of the PosSymbol column use it as the display name. Columns to its
          // left keep symbolCell.
          if (id == FieldId.PosSymbol) {
            dispNameCell = string.Format("RC{0}", col);
          }
          Format(sh, curRow, col, id);
          // The branch order matters. RTD columns always get formulas, even in the first column,
          // and only after that are the symbol, linked-account, tag and default inputs considered.
          if (pr.IsRtd) {
            if (Environment.Is64BitProcess) {
              WriteRtdFormulaFor64Bit(dlg, curRow, symbolCell, pr, id, col, sh, dispNameCell, idCell, tagCol, buyOrSellCol, posAccountCol, orderIdCol);
            } else {
              WriteRtdFormula(dlg, curRow, symbolCell, pr, id, col, sh, dispNameCell, idCell, tagCol, buyOrSellCol, posAccountCol, orderIdCol);
            }
          } else if ((c == 0) && !putArInSymbolCol) {
            Set(sh, curRow, col, ar[cnt]);
          } else if (col == posSymbolCol && putArInSymbolCol) {
            Set(sh, curRow, col, ar[cnt]);
          } else if ((id == FieldId.SubAccount) && (cnt > 0) && forceBlank) {
            Set(sh, curRow, col, "=R{0}C{1}", dat0, subAccountCol);
          } else if ((id == FieldId.PosAccount) && (cnt > 0) && forceBlank) {
            Set(sh, curRow, col, "=R{0}C{1}", dat0, posAccountCol);
          } else if (id == FieldId.OrdTag) {
            Set(sh, curRow, col, OrderList.MakeTag(DateTime.Now, cnt));
          } else {
            // Only the first row (cnt == 0) may raise the account-limit warning. In a 64-bit
            // process the list is requested without the all-accounts option; otherwise that option
            // follows dlg.IsPosition.
            if (Environment.Is64BitProcess) {
              Set(sh, curRow, col, DefVal(br[c], GetAccountsForDropDown(false, cnt == 0)));
            } else {
              Set(sh, curRow, col, DefVal(br[c], GetAccountsForDropDown(dlg.IsPosition, cnt == 0)));
            }
          }
        }
      }
    }
    /// <summary>
    /// Every formula written here is wrapped in IFERROR, so an error shows as an empty cell. Fields
    /// whose names start with "Lq" are left blank. Order-submit columns are written only when a tag
    /// column exists, keyed by the tag cell's A1 address and the field id as quoted text.
    /// </summary>
    private void WriteRtdFormulaFor64Bit(GridSetupForm dlg, int curRow, string symbolCell, GridCol pr, FieldId id, int col, Worksheet sh, string dispNameCell, string idCell, int tagCol, int buyOrSellCol, int posAccountCol, int orderIdCol) {
      string rtdFn = dlg.RtdAbbr(pr.Id);
      if (id.ToString().StartsWith("Lq")) {
        return;
      } else if (dlg.IsOrder && dlg.IsSubmit) {
        if (tagCol > 0) {
          Set(sh, curRow, col, "=IFERROR({0}({1},{2}),\"\")", rtdFn, string.Format("{0}{1}", ToColString(tagCol), curRow), string.Format(@"""{0}""", ((int)id).ToString()));
        }
        return;
      } else if (dlg.IsPosition) {
        // Account values carry semicolons in place of commas (see DefVal), and SUBSTITUTE turns
        // them back before the function receives them.
        string acctForceChoice = string.Format("RC{0}", posAccountCol);
        Set(sh, curRow, col, "=IFERROR({0}( {1}, {2}, SUBSTITUTE({3},\";\",\",\")), \"\")", rtdFn, symbolCell, idCell, acctForceChoice);
        return;
      } else if (dlg.IsBalance) {
        Set(sh, curRow, col, "=IFERROR({0}( {1}, {2}), \"\")", rtdFn, symbolCell, idCell);
        return;
      } else {
        Set(sh, curRow, col, "=IFERROR({0}({1}, {2}, \"\"), \"\")", rtdFn, symbolCell, idCell);
      }
    }
    /// <summary>
    /// Chooses the argument list from the same dialog flags but without IFERROR. "Lq" fields call
    /// RLTKData only when the display-name cell is not empty, and otherwise show "".
    /// </summary>
    private void WriteRtdFormula(GridSetupForm dlg, int curRow, string symbolCell, GridCol pr, FieldId id, int col, Worksheet sh, string dispNameCell, string idCell, int tagCol, int buyOrSellCol, int posAccountCol, int orderIdCol) {
      string rtdFn = dlg.RtdAbbr(pr.Id);
      if (id.ToString().StartsWith("Lq")) {
        Set(sh, curRow, col, "=IF( {0} <> \"\", RLTKData( {0}, {1}), \"\")", dispNameCell, idCell);
        return;
      } else if (dlg.IsOrder && dlg.IsSubmit) {
        if (tagCol > 0) {
          // With a tag column, the order-id column looks the order up by "tag:symbol" in ID_SYMBOL
          // mode. Every other RTD column keys off that order-id cell in ORDER_ID mode.
          if (orderIdCol == col) {
            string concatForSymbol = string.Format("CONCATENATE(RC{0},\":\",{1})", tagCol, symbolCell);
            Set(sh, curRow, col, "={0}({1}, {2}, \"\", \"{3}\" )", rtdFn, concatForSymbol, idCell, "ID_SYMBOL");
          } else {
            string orderId = string.Format("RC{0}", orderIdCol);
            Set(sh, curRow, col, "={0}({1}, {2}, \"\", \"{3}\" )", rtdFn, orderId, idCell, "ORDER_ID");
          }
        } else {
          string buyOrSell = string.Format("RC{0}", buyOrSellCol);
          Set(sh, curRow, col, "={0}({1}, {2}, \"\", {3})", rtdFn, symbolCell, idCell, buyOrSell);
        }
        return;
      } else if (dlg.IsPosition) {
        string acctForceChoice = string.Format("RC{0}", posAccountCol);
        // Unlike the 64-bit path, the account cell is passed unchanged.
        Set(sh, curRow, col, "={0}( {1}, {2}, {3})", rtdFn, symbolCell, idCell, acctForceChoice);
        return;
      } else if (rtdFn == "RLTKOrd") {
        Set(sh, curRow, col, "={0}({1}, {2}, \"\", \"\" )", rtdFn, symbolCell, idCell);
        return;
      } else if (dlg.IsBalance) {
        Set(sh, curRow, col, "={0}({1}, {2})", rtdFn, symbolCell, idCell);
      } else {
        Set(sh, curRow, col, "={0}({1}, {2}, \"\")", rtdFn, symbolCell, idCell);
        return;
      }
    }

    /// <summary>
    /// Writes two rows per column. The first holds the column's symbol text, bold and centered. The
    /// second holds the numeric FieldId, which later formulas and the generated VBA use as the
    /// schema row. numHeaderRows is always 2.
    /// </summary>
    private void WriteGridHeaders(Worksheet sh, int firstHeaderRow, int c0, List<GridCol> cols, out int numHeaderRows) {
      int col = c0;
      int hdr1 = firstHeaderRow;
      int hdr2 = firstHeaderRow + 1;
      for (int j = 0; j < cols.Count; ++j) {
        Set(sh, hdr1, col, cols[j].Symbol);
        Clr(sh, hdr1, col, cols[j]);
        sh.Cells[hdr1, col].WrapText = true;
        sh.Cells[hdr1, col].Font.Bold = true;
        sh.Cells[hdr1, col].HorizontalAlignment = Constants.xlCenter;
        sh.Cells[hdr1, col].VerticalAlignment = Constants.xlCenter;
        Set(sh, hdr2, col, "{0}", (int)cols[j].Id);
        Clr(sh, hdr2, col, cols[j]);
        // Runs after both header cells are colored, so the first RTD column itself still gets the
        // key color.
        if (cols[j].IsRtd && firstOutputCol) {
          firstOutputCol = false;
        }
        ++col;
      }
      numHeaderRows = 2;
    }
    /// <summary>
    /// Adds the Send, Cancel and Refresh buttons in that order. Only the COM error code tested here
    /// becomes the trust-setting message; any other COM error propagates, and buttons already added
    /// stay on the sheet.
    /// </summary>
    private void WriteGridButtons(Microsoft.Office.Interop.Excel.Workbook wb, Worksheet sh, int r0, int c0, int numHeaderRows) {
      try {
        AddSendButton(wb, sh, r0, c0, ButtonType.Send, numHeaderRows);
        AddSendButton(wb, sh, r0, c0, ButtonType.Cancel, numHeaderRows);
        AddSendButton(wb, sh, r0, c0, ButtonType.Refresh, numHeaderRows);
      } catch (System.Runtime.InteropServices.COMException ce) {
        if (ce.ErrorCode == -2146827284) {
          Popper.Error("Could not generate VBA code to handle 'Send' and 'Cancel' button clicks.  Please enable 'Trust access to VBA project object model' in the 'Macro Settings' section of the Microsoft Office Excel Trust Center.");
        }
        else {
          throw;
        }
      }

    }

    /// <summary>
    /// Colors the label row across the full grid width. If either order header is requested, a
    /// second row gets "Order Entry" merged over 11 columns and then "Order Status" merged to the
    /// grid's right edge. With c0 = 1 and a width of 20, entry covers columns 1 to 11 and status 12
    /// to 20.
    /// </summary>
    private void WriteGridLabel(Worksheet sh, int r0, int c0, string gridLabel, int gridWidth, out int numLabelRows, bool includeSubmitHeader, bool includeStatusHeader) {
      Set(sh, r0, c0, gridLabel);
      sh.Cells[r0, c0].Font.Size = 11;
      sh.Cells[r0, c0].Font.Bold = true;
      for (int i = 0; i < gridWidth; ++i) {
        Clr(sh, r0, c0 + i, _headerColor);
      }
      numLabelRows = 1;
      if (includeSubmitHeader || includeStatusHeader) {
        int hdr = r0 + 1;
        int rngWidth = 11;
        int col = c0;
        if (includeSubmitHeader) {
          Set(sh, hdr, col, "Order Entry");
          Clr(sh, hdr, col, _inputColor);
          sh.Cells[hdr, col].Font.Bold = true;
          sh.Cells[hdr, col].HorizontalAlignment = Constants.xlCenter;
          sh.Cells[hdr, col].VerticalAlignment = Constants.xlCenter;
          sh.Range[sh.Cells[hdr, col], sh.Cells[hdr, col + rngWidth - 1]].Merge();
          col += rngWidth;
        }
        if (includeStatusHeader) {
          Set(sh, hdr, col, "Order Status");
          Clr(sh, hdr, col, _outputColor);
          sh.Cells[hdr, col].Font.Bold = true;
          sh.Cells[hdr, col].HorizontalAlignment = Constants.xlCenter;
          sh.Cells[hdr, col].VerticalAlignment = Constants.xlCenter;
          sh.Range[sh.Cells[hdr, col], sh.Cells[hdr, c0 + gridWidth - 1]].Merge();
        }

        ++numLabelRows;
      }
    }

    /// <summary>
    /// Chooses the starting value or list for an input column: a fixed time for MlAlg time in
    /// force, one pipe-joined key=value string for SubDefaults, the accounts for account columns,
    /// and otherwise the cached values for the field's numeric id.
    /// </summary>
    private string[] DefVal(GridCol it, string[] accountsForDropDown) {
      FieldId id = it.Id;
      if ((id == FieldId.OrdTimeInForce) && (it.Group == FieldIdGroup.MlAlg)) {
        return new string[] { "16:00" };
      }
      if (id == FieldId.SubDefaults) {
        List<string> kvs = new List<string>();
        kvs.Add(string.Format("{0}={1}", 20678, 2));
        DataCache.Instance.GetAccounts(false);

        string rc = string.Join("|", kvs.ToArray());
        return new string[] { rc };
      } else if (id == FieldId.SubAccount || id == FieldId.PosAccount) {
        // Commas become semicolons because Set joins list entries with commas.
        List<string> repairedAccts = new List<string>();
        foreach (string acct in accountsForDropDown) {
          repairedAccts.Add(acct.Replace(',', ';'));
        }
        return repairedAccts.ToArray();
      } else {
        return DataCache.Instance.FieldValues.GetValues((int)id);
      }
    }
    /// <summary>
    /// Returns the first group of a new GUID's default text form, eight hex digits, which is
    /// appended to button and macro names.
    /// </summary>
    private string GetUniqueName() {
      return Guid.NewGuid().ToString().Split('-')[0];
    }

    /// <summary>
    /// Appends a public macro to the sheet's code module, then draws a rounded rectangle that runs
    /// it through OnAction. The macro points an OrderList COM object at the schema row and the
    /// first data row, then sends, cancels or refreshes according to bt.
    /// </summary>
    private void AddSendButton(Microsoft.Office.Interop.Excel.Workbook xl, Worksheet sh, int r0, int col, ButtonType bt, int numHeaderRows) {
      int hdr1 = r0 + numHeaderRows - 1;
      int dat0 = r0 + numHeaderRows;

      string btnName = "btn" + bt.ToString();
      string btnUniqueName = string.Format("{0}{1}", btnName, GetUniqueName());
      var vba = xl.VBProject.VBComponents.Item(sh.CodeName);
      var cm = vba.CodeModule;

      // Insertion starts after the current last line, so each new line lands below existing code
      // and below the lines just added.
      int line = cm.CountOfLines;

      List<string> code = new List<string>();
      string subName = btnUniqueName + "_Click";
      code.Add(String.Concat("public sub ", subName, "()"));
      code.Add("Dim schemaRow As Range");
      code.Add(string.Format("Set schemaRow = Range(\"{0}{1}\")", ToColString(col), hdr1));
      code.Add("Dim firstOrderRow As Range");
      code.Add(string.Format("Set firstOrderRow = Range(\"{0}{1}\")", ToColString(col), dat0));
      code.Add("Dim lastOrderRow As Range");
      code.Add("set lastOrderRow=Nothing");
      code.Add("Dim orderList As Object");
      code.Add("Set orderList = CreateObject(\"CalmeVo.OrderList\")");
      code.Add("orderList.ReadRange schemaRow, firstOrderRow, lastOrderRow, True");
      switch (bt) {
      case ButtonType.Send:
        code.Add("Dim pwd as String");
        code.Add("pwd = \"\" ' NOTE: EITHER CONFIGURE Beltafen EMS TO ALLOW SCRIPTED ORDERS WITHOUT A PASSWORD OR ELSE SET HERE OR POPULATE FROM WITHIN YOUR WORKBOOK");
        code.Add("orderList.SendOrders pwd, True, True, True, True");
        break;
      case ButtonType.Cancel:
        code.Add("orderList.CancelOrders True, True, True, False");
        break;
      case ButtonType.Refresh:
        code.Add("orderList.RefreshOrders True");
        break;
      }
      code.Add("end sub");
      foreach (string codeLine in code) {
        cm.InsertLines(++line, String.Concat(codeLine, "\r\n"));
      }

      Range btnSpot = sh.Cells[r0, col];
      int btnWidth = 60;
      int btnHeight = 23;
      // Buttons are 60 points wide, start 125 points right of the label cell and move 65 points
      // per ButtonType value. top lines the button's bottom up with the label cell's bottom and is
      // clamped at 0.
      var left = btnSpot.Left + 125 + (65 * (int)bt);
      var top = System.Math.Max(btnSpot.Top + btnSpot.Height - btnHeight, 0);
      Microsoft.Office.Interop.Excel.Shape btn = sh.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRoundedRectangle, left, top, btnWidth, btnHeight);
      btn.Name = btnUniqueName;
      btn.Placement = XlPlacement.xlFreeFloating;
      // Failures to set text alignment are ignored, so the button is still captioned and linked to
      // its macro.
      try {
        btn.TextFrame.HorizontalAlignment = XlHAlign.xlHAlignCenter;
      }catch(Exception){
      }
      try {
        btn.TextFrame.VerticalAlignment = XlVAlign.xlVAlignCenter;
      } catch (Exception) {
      }
      btn.TextFrame.Characters().Caption = bt.ToString();
      // Names the macro by workbook, sheet code name and sub, matching the module the code was
      // inserted into.
      btn.OnAction = string.Concat(xl.Name, "!", sh.CodeName, ".", subName);
      Color clr = System.Drawing.Color.Brown;
      btn.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(clr);
    }
    #endregion privats
  }
}

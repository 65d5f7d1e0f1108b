using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;

namespace LorvoRix
{
    class livequote : BaseProduct
    {
        private SetupMarketData frmSymSel = new SetupMarketData();
        public livequote()
        {
        }
        ~livequote()
        {
            if (frmSymSel != null)
            {
                frmSymSel.Dispose();
            }
        }
        /// <summary>
        /// The form is disposed after one showing, so each instance supports a single wizard run.
        /// </summary>
        public override bool CreateWizard(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            frmSymSel.StartPosition = FormStartPosition.CenterScreen;
            bool retVal = false;

            if (DialogResult.OK == frmSymSel.ShowDialog())
            {
                retVal = true;
            }
            frmSymSel.Dispose();
            return retVal;
        }
        public override bool CreateExcelSheet(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Excel.Worksheet activeWorksheet = ((Excel.Worksheet)theExcelApp.ActiveSheet);
            if (activeWorksheet == null)
            {
                return false;
            }

            // Recalculation is switched off while many formulas are written and restored at the
            // end. The catch does not rethrow, so the restore also runs after an error.
            Excel.XlCalculation oldCalcValue = theExcelApp.Calculation;
            theExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual;

            bool retVal = true;
            //Used in the Symbol formulas
            //We will use this to build a list of symbols/chains formula to display. 
            //For chains, we generate the symbol strings only (not the formulas), as we'll send 1 formula,
            //since it's unique.
            try
            {
                theExcelApp.ReferenceStyle = Excel.XlReferenceStyle.xlA1;
                Excel.Range currCell         = (Excel.Range)theExcelApp.Selection;               //Current cell selected
                List<string> strSymList      = new List<string>(SetupMarketData.setup.SymbolList);
                int row = currCell.Row;
                int col = currCell.Column;
                bool bUseCol = SetupMarketData.setup.bUseCellReference;
                bool bUseRow = SetupMarketData.setup.bUseCellReference;
                //do the quote and/or chain

                //For the chains, we'll fetch the entire list and store it in ListSymbols anyway, so store in it directly
                if (SetupMarketData.setup.mktType == "Chains")
                {
                    //We'll fetch the chain and store the generated symbols in the symbol list.
                    //Symbols List is just generated formulas, one above each symbol in a cell.
                    //clear out the previously created list
                    strSymList.Clear();

                    //keep writing strings in the same column for now. On insertion, these will be translated as column values.
                    row = currCell.Row;
                    col = currCell.Column;

                    //We are creating the chain formula: Format it.
                    //Mark rootsymbol on the Left of the list.
                    activeWorksheet.Cells[row, col] = "Root Symbol";
                    // The root symbol goes one cell to the right of its label; the reference form
                    // of the chain formula points at that cell.
                    col++;                                                                                                                                                                
                    activeWorksheet.Cells[row, col] = SetupMarketData.setup.rootSymbol;

                    //if we are using cell reference for the rootsymbol, modify the formula
                    string chainformula = "=RLTKChain(\"" + SetupMarketData.setup.rootSymbol + "\"";
                    if (SetupMarketData.setup.bUseCellReference)
                    {
                        // Absolute R1C1 reference to the root-symbol cell, so changing that cell
                        // re-drives every chain formula.
                        chainformula = "=RLTKChain(R" + row + "C" + col;
                    }

                    //Find the Range that will be displayed when these results are populated. Center 
                    Excel.Range chainHeaderRng = (Excel.Range)activeWorksheet.Range[activeWorksheet.Cells[row, col - 1], activeWorksheet.Cells[row, col]];
                    chainHeaderRng.Font.Bold = true;
                    chainHeaderRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    
                    //Step 2. Enter Chain formula on the next line
                    row++;
                    col = currCell.Column; //rest the cols to the original cols for the Data section
                    // One formula per chain position, 1 to nRows; each stands in for a symbol in
                    // the grid.
                    for (int ctr = 1; ctr <= SetupMarketData.setup.nRows; ctr++)
                    {
                        string tempFormula = "";
                        if (SetupMarketData.setup.chainType == "FUTURE")
                        {
                            if (SetupMarketData.setup.Filter1 != "")
                            {
                                // Filter1 is inserted unquoted for futures, while option filters
                                // are quoted string arguments.
                                tempFormula = chainformula + ",\"" + SetupMarketData.setup.chainType + "\"," + ctr + "," + SetupMarketData.setup.Filter1 + ")";
                            }
                            else
                            {
                                tempFormula = chainformula + ",\"" + SetupMarketData.setup.chainType + "\"," + ctr + ")";
                            }
                        }
                        else if (SetupMarketData.setup.chainType == "OPTION")
                        {
                            tempFormula = chainformula + ",\"" + SetupMarketData.setup.chainType + "\"," + ctr + ",\"" + SetupMarketData.setup.Filter1 + "\"" + ",\"" + SetupMarketData.setup.Filter2 + "\"" + ",\"" + SetupMarketData.setup.Filter3 + "\")";
                        }
                        else if (SetupMarketData.setup.chainType == "SYMBOL")
                        {
                            tempFormula = chainformula + ",\"" + SetupMarketData.setup.chainType + "\"," + ctr + ")";
                        }
                        strSymList.Add(tempFormula); //The set of symbols are just translated into formulat representation
                        //A Chain function chainFormula is added as a header to indicate we are using chains.
                        //The build symbols list only contains the symbols, so adjust the rows starting point.
                    }
                    //For a Chain update, explicitly set the flags to true,
                    bUseCol = bUseRow = true;
                }

                List<string> vertical = new List<string>();
                List<string> horizontal = new List<string>();

                //figure out the data orientation since it obviously matters.
                if (SetupMarketData.setup.OrientationType == Orient.VERTICAL)
                {
                    vertical.AddRange(SetupMarketData.setup.FieldsList);
                    horizontal.AddRange(strSymList);
                }
                else
                {
                    vertical.AddRange(strSymList);
                    horizontal.AddRange(SetupMarketData.setup.FieldsList);
                }
                //Write horizontal and vertical header items.
                //Format them to be at the top row for bold and headers.

                //Write Horizontal header items
                int intStartCol = col;
                int intStartRow = row;
                int currRow = intStartRow;
                int currCol = intStartCol;
                //Keep track of the soruce value to pass to a range for formatting
                int IorX = currRow;
                int JorY = currCol;
                // Across-items fill the header row starting one column right of the corner; the
                // corner cell itself stays empty.
                foreach (string strtemptext in vertical)
                {
                    activeWorksheet.Cells[currRow, ++currCol] = strtemptext;
                }
                //Store the grand appended cell column count
                int intHorizontalColumns = currCol - 1; //we will use this for formatting

                //Write Vertical header items
                currCol = intStartCol;

                //Horizontal header items will take 1 row
                currRow = intStartRow + 1;

                int dataStartRow = currRow;
                int dataStartCol = currCol + 1;
                foreach (string strtemptext in horizontal)
                {
                    activeWorksheet.Cells[currRow++, currCol] = strtemptext;
                }
                // Last row written; with no down-items it equals the header row.
                int intVerticalRows = currRow - 1; //use for formatting columns cells

                //Start formatting the headers
                //format headerRng 
                //format the horizontal header range
                Excel.Range headerRng = (Excel.Range) activeWorksheet.Range[activeWorksheet.Cells[intStartRow, intStartCol], activeWorksheet.Cells[intStartRow, intHorizontalColumns + 1]];
                headerRng.Font.Bold = true;
                headerRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                //Populate the vertical header range
                headerRng = (Excel.Range) activeWorksheet.Range[activeWorksheet.Cells[intStartRow, intStartCol], activeWorksheet.Cells[intVerticalRows, intStartCol]];
                headerRng.Font.Bold = true;
                headerRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                //write all the RLTKData strings now
                if (vertical.Count > 0 && horizontal.Count > 0)
                {
                    // One relative formula fills the whole block. "RC" + JorY is this row in the
                    // symbol or field column, "R" + IorX + "C" is the header row in this column,
                    // so every cell pairs its own row and column headers.
                    if (bUseCol && bUseRow)
                    {
                        //Next popualte the cell contents: Insert the formula in one cell and propogate it through the whole range
                        Excel.Range dataRng = (Excel.Range)activeWorksheet.Range[activeWorksheet.Cells[dataStartRow, dataStartCol], activeWorksheet.Cells[intVerticalRows, intHorizontalColumns + 1]];
                        if (SetupMarketData.setup.OrientationType == Orient.VERTICAL)
                        {
                            dataRng.Formula = "=RLTKData(RC" + JorY + ",R" + IorX + "C)";
                        }
                        else
                        {
                            dataRng.Formula = "=RLTKData(R" + IorX + "C,RC" + JorY + ")";
                        }
                    }
                    else
                    {
                        //No propogation, this leads to specific symbol and field names to be shown
                        for (int x = dataStartRow; x <= intVerticalRows; x++)
                        {
                            for (int y = dataStartCol; y <= intHorizontalColumns + 1; y++)
                            {
                                if (SetupMarketData.setup.OrientationType == Orient.VERTICAL)
                                {
                                    if(!bUseCol && !bUseRow)
                                        activeWorksheet.Cells[x, y] = "=RLTKData(\"" + horizontal[x - dataStartRow] + "\",\"" + vertical[y - dataStartCol] + "\")";
                                    else if((bUseCol|bUseRow))
                                    {
                                        Excel.Range dataRng = (Excel.Range)activeWorksheet.Range[activeWorksheet.Cells[x, y], activeWorksheet.Cells[x, y]];
                                        if(bUseCol)
                                            dataRng.Formula = "=RLTKData(RC" + JorY + ",\"" + vertical[y - dataStartCol] + "\")";
                                        else if(bUseRow)
                                            dataRng.Formula = "=RLTKData(\"" + horizontal[x - dataStartRow] + "\",R" + IorX + "C)";
                                    }
                                }
                                else
                                {
                                    if(!bUseCol && !bUseRow)
                                        activeWorksheet.Cells[x, y] = "=RLTKData(\"" + vertical[y - dataStartCol] + "\",\"" + horizontal[x - dataStartRow] + "\")";
                                    else if(bUseCol | bUseRow)
                                    {
                                        Excel.Range dataRng = (Excel.Range)activeWorksheet.Range[activeWorksheet.Cells[x, y], activeWorksheet.Cells[x, y]];
                                        if(bUseCol)
                                            dataRng.Formula = "=RLTKData(RC" + IorX + ",\"" + horizontal[x - dataStartRow] + "\")";
                                        else if(bUseRow)
                                            dataRng.Formula = "=RLTKData(\"" + vertical[y - dataStartCol] + "\",R" + JorY + "C)";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Following error was encountered while populating the WorkSheet." + "\n" +
                                "Please try again. " + "\n" +
                                ex.Message, RTExcelUIHelper.AppTitle,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            retVal = false;
            }
            // Calculation is restored on both success and handled error.
            theExcelApp.Calculation = oldCalcValue;
            return retVal;
        }
}
}

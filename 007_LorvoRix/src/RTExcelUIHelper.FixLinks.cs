using System;
using System.Collections.Generic;

using CalmeVo;
using Microsoft.Office.Interop.Excel;

namespace LorvoRix
{
    partial class RTExcelUIHelper
    {
        /// <summary>
        /// One cell to rewrite: its row, its column and its new formula.
        /// </summary>
        private struct RTFormulachange
        {
            public int Row;
            public int Col;
            public string formulaValue;
        }

        private GridBuilder _gridBld;

        /// <summary>
        /// "Resolve Macros" on the active sheet: strips the quoted workbook prefix from RLTK and
        /// RtApi calls, then writes the RLTKData/RLTKHist cells that replace the legacy LIVEQUOTE
        /// and LIVECHART formulas. Other cells are left as they are. The counts go to the status bar.
        /// </summary>
        public bool OnFixLinks(ref Microsoft.Office.Interop.Excel._Application theExcelApp)
        {
            Worksheet sh = (Worksheet)theExcelApp.ActiveSheet;
            if (null == sh)
            {
                return false;
            }

            Range usedRange = sh.UsedRange;
            int nUpdated = 0;
            int nNotUpdated = 0;
            List<RTFormulachange> rtChanged = new List<RTFormulachange>();
            List<RTFormulachange> rtUnchanged = new List<RTFormulachange>();

            XlCalculation calcSetting = theExcelApp.Calculation;
            theExcelApp.Calculation = XlCalculation.xlCalculationManual;
            try
            {
                FixupFormulas(usedRange, ref nUpdated, ref nNotUpdated);
                ChangeFormulas(usedRange, ref rtChanged, ref rtUnchanged);
                WriteNewFormulas(sh, ref rtChanged);
            }
            finally
            {
                theExcelApp.Calculation = calcSetting;
            }

            DisplayStatusBarMessage(string.Format("Resolve Macros: {0} formulas resolved, {1} already resolved, {2} cells converted from LIVEQUOTE/LIVECHART.",
                                                  nUpdated, nNotUpdated, rtChanged.Count), 10000, ref theExcelApp);
            return true;
        }
    }
}

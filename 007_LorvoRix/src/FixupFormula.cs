/*
 * Removes a single-quoted qualifier placed before the RLTK or RtApi function names in a formula.
 * For example, 'Any Name'!RLTKData( becomes RLTKData(, and the rest of the text is left as it was.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;

namespace LorvoRix
{
    public static class FixupFormula {
        static System.Text.RegularExpressions.Regex _formulaRegexRLTK = new System.Text.RegularExpressions.Regex(@"\'[^\']+\'!RLTK");
        static System.Text.RegularExpressions.Regex _formulaRegexRtApi = new System.Text.RegularExpressions.Regex(@"\'[^\']+\'!RtApi");
        public static string FixupRLTK(string formula) { return _formulaRegexRLTK.Replace(formula, "RLTK"); }
        public static string FixupRtApi(string formula) { return _formulaRegexRtApi.Replace(formula, "RtApi"); }
    };
}

/*
 * Removes every quoted prefix of the form 'text'! that precedes RLTK in a formula, leaving the
 * bare RLTK.
 */
using System.Text.RegularExpressions;

namespace CalmeVo
{
    public static class FixupFormula
    {
        static Regex _formulaRegex = new Regex(@"\'[^\']+\'!RLTK");

        public static string Fixup(string formula)
        {
            return _formulaRegex.Replace(formula, "RLTK");
        }
    }
}

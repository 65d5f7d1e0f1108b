/*
 * Wraps an Excel interop worksheet and reads single cells by row and column, returning either the
 * value as text or whether its formula matches one of three patterns. Every read swallows
 * exceptions and falls back to an empty string or false.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace CalmeVo
{
    public class MySheet
    {
        private Worksheet _sh;

        public MySheet(Worksheet sh)
        {
            _sh = sh;
        }

        /// <summary>
        /// A null value, a failed read and a value whose text is empty all count as empty.
        /// </summary>
        public bool Empty(int row, int col)
        {
            return string.IsNullOrEmpty(Val(row, col));
        }

        public string Val(int row, int col)
        {
            try
            {
                dynamic value = _sh.Cells[row, col].Value;
                if (value is null)
                {
                    return "";
                }
                return value.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public bool IsRtdCell(int row, int col)
        {
            try
            {
                dynamic value = _sh.Cells[row, col].Formula;
                if (value is null)
                {
                    return false;
                }
                // Upper-casing makes the matches below case-insensitive, so a formula like
                // =rtd("x","ord") also matches.
                string formula = value.ToString().ToUpper();
                // this is for standard RTD
                if (formula.StartsWith("=RTD(\"") && formula.Contains("ORD"))
                {
                    return true;
                }
                // this is for the new MitaTia Link
                if (formula.StartsWith("=RLTKORD"))
                {
                    return true;
                }
                // Unlike the two checks above, this one matches RTAPI anywhere in the formula, not
                // only at its start.
                if (formula.Contains("RTAPI"))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

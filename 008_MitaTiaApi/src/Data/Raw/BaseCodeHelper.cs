/*
 * Converts prices between text and scaled integers tagged with a numeric base code, where a raw
 * value r in a code with multiplier MUL and divisor DIV stands for r*MUL/DIV. A static table built
 * once from MakeHelper holds one helper row per known code and null for unknown codes, and every
 * lookup goes through GetHelper. BC_abtop tries a fixed sequence of text forms and reports the raw
 * value with the code it inferred. TBFormatPriceEx renders a raw value back to text for its code,
 * and the divisor, multiplier and validity queries read the same table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

#pragma warning disable 1591
namespace MitaTia.Api.Data.Raw
{
    public class BaseCodeHelper
    {
        /// <summary>
        /// Tab, newline, vertical tab, form feed and carriage return only; the plain space is not
        /// in this set, so RemoveLeadingWhitespaces keeps leading spaces.
        /// </summary>
        const string whitespaces = "\t\n\v\f\r";
        /// <summary>
        /// Matches an optional minus, an optional whole part followed by one space, then
        /// numerator/denominator, as in "-3 5/8" or "5/64".
        /// </summary>
        static readonly Regex _fractionEx = new Regex(@"^(-?)(\d+ )?(\d+)/(\d+)$",
            RegexOptions.Compiled);

        /// <summary>
        /// Matches an optional minus, an optional whole part, a ^ or ' marker, fraction digits, an
        /// optional + and an optional trailing space, as in "99^16", "99'16" or "99^16+".
        /// </summary>
        static readonly Regex _partEx = new Regex(@"^(-?)(\d+)?([\^'])(\d+)([\+])?( )?$",
            RegexOptions.Compiled);

        /// <summary>
        /// Matches an optional minus, whole digits, a dash, digits, one character and more digits,
        /// as in "99-16.25".
        /// </summary>
        static readonly Regex _quarter32Ex = new Regex(@"^(-?)(\d+)-(\d+).(\d+)$",
            RegexOptions.Compiled);

        /// <summary>
        /// Matches an optional minus, an optional whole part, one space, digits and an optional
        /// trailing space or +, as in "99 16+" or "99 165".
        /// </summary>
        static readonly Regex _eigth32Ex = new Regex(@"^(-?)(\d+)? (\d+)([ \+])?$",
            RegexOptions.Compiled);

        /// <summary>
        /// Created once when the type is initialized; every static lookup reads this one table.
        /// </summary>
        static readonly HelperSet Helpers = new HelperSet();

        #region TB_InitBaseCodes implementation

        public BaseCodeHelper()
        {
        }

        /// <summary>
        /// Holds one row of the base-code table. FMUL is MUL/DIV precomputed as a double for the
        /// decimal branch of TBFormatPriceEx, so MUL 1 and DIV 100 give 0.01. sep must be exactly
        /// one character or Convert.ToChar throws.
        /// </summary>
        public BaseCodeHelper(ushort code, string sep, long prec, long mul, long div, bool bpower2)
        {
            double fmul = Convert.ToDouble(mul);
            double fdiv = Convert.ToDouble(div);

            this.CODE = code;
            this.SEP = Convert.ToChar(sep);
            this.PREC = prec;
            this.MUL = mul;
            this.DIV = div;
            this.FMUL = fmul / fdiv;
            this.bPower2 = bpower2;
        }


        public ushort CODE { get; private set; }

        public char SEP { get; private set; }
        public long PREC { get; private set; }
        public long DIV { get; private set; }
        public long MUL { get; private set; }
        public double FMUL { get; private set; }
        public bool bPower2 { get; private set; }

        /// <summary>
        /// Returns the string from its first character outside the whitespaces set; null or
        /// all-whitespace input gives "".
        /// </summary>
        private static string RemoveLeadingWhitespaces(string str)
        {
            if (str == null)
                return "";

            string ret = str;

            string sub = str.ToCharArray().Select(x => Convert.ToString(x)).FirstOrDefault(
                y => (whitespaces.IndexOf(y) < 0));
            if (sub == null)
            {
                ret = "";
            }
            else
            {
                // IndexOf finds the right position because every earlier character is whitespace
                // and sub is not.
                ret = str.Substring(str.IndexOf(sub));
            }

            return ret;
        }
  
        /// <summary>
        /// A code is valid exactly when MakeHelper has a row for it; codes outside 0..254 are
        /// invalid.
        /// </summary>
        public static bool IsValidBaseCode(int bc)
        {
            return (GetHelper(bc) != null);
        }

        /// <summary>
        /// Unknown codes yield 0 rather than an exception.
        /// </summary>
        public static long GetBaseCodeDivisor(int base_code)
        {
            BaseCodeHelper helper = GetHelper(base_code);
            if (helper != null)
            {
                return helper.DIV;
            }
            return 0;
        }

        /// <summary>
        /// Like the divisor lookup, gives 0 for unknown codes.
        /// </summary>
        public static long GetBaseCodeMultiplier(int base_code)
        {
            BaseCodeHelper helper = GetHelper(base_code);
            if (helper != null)
            {
                return helper.MUL;
            }
            return 0;
        }

        /// <summary>
        /// Checks only the first character, and only ASCII letters count; null or empty gives
        /// false.
        /// </summary>
        public static bool IsAlpha(string strToCheck)
        {
            if (string.IsNullOrEmpty(strToCheck))
            {
                return false;
            }

            char c = strToCheck[0];
            return ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
        }

        /// <summary>
        /// The three lat* converters cut the text to 50 characters and then use Convert. Convert
        /// throws instead of returning a default when the text is not a number in range.
        /// </summary>
        private static double latof(string sval)
        {
            //limit length to 50 chars to avoid memory overruns
            if (sval.Length > 50)
            {
                sval = sval.Substring(0, 50);
            }

            return Convert.ToDouble(sval);
        }

        private static long latol(string sval)
        {
            //limit length to 50 chars to avoid memory overruns
            if (sval.Length > 50)
            {
                sval = sval.Substring(0, 50);
            }

            return Convert.ToInt64(sval);
        }

        private static int latoi(string sval)
        {
            //limit length to 50 chars to avoid memory overruns
            if (sval.Length > 50)
            {
                sval = sval.Substring(0, 50);
            }

            return Convert.ToInt32(sval);
        }

        private static long tbround(double d)
        {
            d = d + (Math.Sign(d) * 0.5);

            return Convert.ToInt64(d);
        }

        /// <summary>
        /// True when d lies outside the range of long, so converting d to long would overflow.
        /// </summary>
        private static bool LONG_OVERFLOW(double d)
        {
            if ((d > 9223372036854775807.0) ||
                (d < -9223372036854775808.0))
            {
                return true;
            }

            return false;
        }

        // return smallest position of first occurrence of any of characters in delimiters
        // within str. return -1 if no occurrence found. 
        private static int strpbrk_pos(
            string str,
            List<string> delimiters
            )
        {
            int ret = -1;
            if (str == null)
            {
                return ret;
            }

            // Acts as the not-found marker: if no delimiter occurs it stays unchanged and -1 is
            // returned. An empty delimiter matches at 0.
            int minpos = 10000000;
            int curpos = 0;

            foreach (string delim in delimiters)
            {
                curpos = str.IndexOf(delim);
                if (curpos >= 0 && curpos < minpos)
                {
                    minpos = curpos;
                }
            }

            if (minpos != 10000000)
            {
                ret = minpos;
            }
            return ret;
        }

        /// <summary>
        /// Scans codes 98 through 127 upward and returns the first whose MUL and DIV both match, or
        /// -1; codes below 98 are never returned. Because the scan is ordered, a shared pair
        /// resolves to the lower code: (1,100) gives 109 rather than 116, (1,64) gives 108 rather
        /// than 117, and (1,256) gives 114 rather than 120.
        /// </summary>
        public static int BC_get_basecode(
            long multiplier,
            long divisor)
        {
            for (ushort i = 98; i < 128; i += 1)
            {
                BaseCodeHelper helper = GetHelper(i);
                if (helper != null)
                {
                    if (helper.DIV == divisor &&
                        helper.MUL == multiplier)
                    {
                        return helper.CODE;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns 1 with iBase and raw lVal set, or 0 on failure. The forms are tried in a fixed
        /// order: plain integer, decimal number, fraction, ^ or ' notation, dash notation, then
        /// space notation. The first that succeeds wins, so text that parses as a number never
        /// reaches the regex forms.
        /// </summary>
        public static int BC_abtop(
            string sval,
            out int iBase,
            out long lVal)
        {
            iBase = 0;
            lVal = 0;

            long num;
            // Plain integers such as "123" or "-5" go to code 101 (MUL 1, DIV 1), with lVal equal
            // to the number.
            if (long.TryParse(sval, out num))
            {
                iBase = 101;
                lVal = num;
                return 1;
            }

            double d;
            // Double.TryParse here follows the current culture's number format. For example, "1.5"
            // needs one scaling step, giving d 15 and mul 10, so code 105 is picked and lVal is
            // 15. "12.375" needs three steps, giving mul 1000, code 110 and lVal 12375.
            if (Double.TryParse(sval, out d))
            {
                int prec = 0;
                int mul = 1;
                int sgn = (d < 0) ? -1 : 1;

                d = (d < 0) ? -d : d;

                // Multiplies by 10 until d is within 1e-8 of an integer, stopping after 8 digits
                // or before d*10 would reach Int32.MaxValue. A whole-valued double such as "1e3"
                // needs no step, keeps mul 1 and lands in code 101.
                while (Math.Abs(d - Math.Round(d)) >= 1e-8 && prec < 8 && (d * 10.0 < Int32.MaxValue))
                {
                    prec += 1;
                    d *= 10.0;
                    mul *= 10;
                }
                // For mul 10 through 10^8 the scan yields 105, 109, 110, 111, 112, 119, 121 and
                // 122 respectively.
                int bc = BC_get_basecode(1, mul);
                if (bc <= 0)
                {
                    return 0;
                }

                // The sign was removed before scaling and is restored here; adding 0.5 before the
                // int cast rounds the non-negative scaled value half up.
                lVal = sgn * ((int)(d + 0.5));
                iBase = bc;
                return 1;
            }

            Match m = _fractionEx.Match(sval);
            if (m.Success)
            {
                int sgn = (m.Groups[1].Value == "-") ? -1 : 1;
                int whole;
                if (!Int32.TryParse(m.Groups[2].Value, out whole))
                {
                    whole = 0;
                }
                int ntotal;
                if (!Int32.TryParse(m.Groups[3].Value, out ntotal))
                {
                    ntotal = 0;
                }
                int nprec;
                if (!Int32.TryParse(m.Groups[4].Value, out nprec))
                {
                    nprec = 0;
                }

                // The denominator must equal the DIV of a code found by the scan. "3 5/8" gives
                // code 104 and lVal 3*8+5 = 29, "5/64" gives code 108, and "1/3" fails with 0.
                // Fractions are not reduced, so "2/4" stays 2 in code 103.
                int bc = BC_get_basecode(1, nprec);
                if (bc <= 0)
                {
                    return 0;
                }
                // The sign covers the whole part and the numerator together, so "-3 5/8" is -29.
                lVal = ((sgn * ((whole * nprec) + ntotal)));
                iBase = bc;
                return 1;
            }

            m = _partEx.Match(sval);
            if (m.Success)
            {
                int sgn = (m.Groups[1].Value == "-") ? -1 : 1;
                string p1 = m.Groups[3].Value;
                int p2;
                if (!int.TryParse(m.Groups[2].Value, out p2))
                {
                    p2 = 0;
                }

                int p3;

                string pstr = m.Groups[4].Value;
                if (!int.TryParse(pstr, out p3))
                {
                    p3 = 0;
                }

                int len = pstr.Length;

                string p5 = m.Groups[5].Value;


                int bt;
                int div;

                // Two fraction digits count 32nds after ^ (code 107) or 64ths after ' (code 108).
                // "99^16" is 99*32+16 = 3184 in code 107, and "99'16" is 99*64+16 = 6352 in code
                // 108.
                if (p1 == "'")
                {
                    bt = 108;
                    div = 64;
                }
                else
                {
                    bt = 107;
                    div = 32;
                }

                // A third digit or a trailing + switches to code 120, which has 256 units per
                // whole. The first two digits count 8 units each, a third digit adds its value and
                // + adds 4, so "99^165" is 99*256+16*8+5 = 25477.
                if ((len == 3) || (!string.IsNullOrEmpty(p5)))
                {
                    char extra = (len == 3) ? pstr[2] : p5[0];
                    // Only the first two fraction digits are the 32nds; the third was taken as
                    // extra above.
                    pstr = pstr.Substring(0, Math.Min(2, pstr.Length));
                    p3 = Int32.Parse(pstr);

                    iBase = 120;
                    // The sign is applied once the eighth has been added.
                    lVal = ((p2 * 256) + ((p3) * 8));
                    switch (extra)
                    {
                        case '+':
                            lVal += 4;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            lVal += (extra - '0');
                            break;
                    }
                    lVal *= sgn;

                    // With ^ and a value divisible by 4, the result is narrowed to code 117 (DIV
                    // 64). "99^16+" gives 25476 in code 120, then 6369 in code 117, which formats
                    // back as "99^16+".
                    if (p1 == "^" && lVal % 4 == 0)
                    {
                        iBase = 117;
                        lVal /= 4;
                    }
                }
                else
                {
                    // Without a third digit or +, the value is whole*div plus the fraction digits,
                    // in code bt.
                    lVal = sgn * ((p2 * div) + p3);
                    iBase = bt;
                }

                return 1;
            }

            m = _quarter32Ex.Match(sval);
            if (m.Success)
            {
                Int32 sgn = (m.Groups[1].Value == "-") ? -1 : 1;
                Int32 p1;
                if (!int.TryParse(m.Groups[2].Value, out p1))
                {
                    p1 = 0;
                }
                Int32 p2;
                if (!int.TryParse(m.Groups[3].Value, out p2))
                {
                    p2 = 0;
                }

                Int32 p3;
                if (!int.TryParse(m.Groups[4].Value, out p3))
                {
                    p3 = 0;
                }



                // Dash notation uses code 118 (DIV 128): the whole part counts 128, the middle
                // group counts 4 and the last group adds p3/25. So "99-16.25" is 99*128+16*4+1 =
                // 12737; a last group of "50" adds 2, "75" adds 3, and anything below 25 adds 0.
                iBase = 118;

                Int32 r = p3 / 25;
                lVal = sgn * ((p1 * 128) + (p2 * 4) + r);
                return 1;
            }

            m = _eigth32Ex.Match(sval);
            if (m.Success)
            {
                int sgn = (m.Groups[1].Value == "-") ? -1 : 1;
                int p1;
                if (!int.TryParse(m.Groups[2].Value, out p1))
                {
                    p1 = 0;
                }

                string p2 = m.Groups[3].Value;
                string p3 = m.Groups[4].Value;

                // handle no separator between int and fraction
                if (string.IsNullOrEmpty(p3) && p2.Length > 2)
                {
                    // The third digit is split off, so "99 165" becomes 16 and 5 and gives 25477
                    // in code 120. That matches "99^165" before its possible narrowing to code
                    // 117.
                    p3 = p2.Substring(2, 1);
                    p2 = p2.Substring(0, 2);
                }

                // + stands for 4 units, half of an 8-unit 32nd, and a trailing space stands for 0.
                if (p3 == "+")
                {
                    p3 = "4";
                }

                if (p3 == " ")
                {
                    p3 = "0";
                }

                int p2i;
                if (!int.TryParse(p2, out p2i))
                {
                    p2i = 0;
                }

                int p3i;
                if (!int.TryParse(p3, out p3i))
                {
                    p3i = 0;
                }

                iBase = 120;

                // Units are 256 per whole. Each 32nd is counted as 8 here, as on the ^ path, so
                // the two paths give the same value for the same quote.
                lVal = sgn * ((p1 * 256) + (p2i * 8) + p3i);
                return 1;
            }

            // Failure here reports iBase 1, while the earlier failure returns leave iBase 0.
            iBase = 1;
            lVal = 0;
            return 0;
        }

        /// <summary>
        /// Appends the formatted price to szDest and returns szDest's new length; only wFlags 0 is
        /// accepted. The layout is chosen by code and helper row: fixed-digit power-of-two codes,
        /// reduced-fraction codes, 116, 117, 118 and 120 each have their own branch. All remaining
        /// codes print lVal*FMUL as a decimal number.
        /// </summary>
        public static int TBFormatPriceEx(int lVal,
                       int iBase,
                       StringBuilder szDest,
                       int BuffSize,
                       ushort wFlags,
                       string szCurr)
        {
            if (wFlags != 0)
            {
                throw new ArgumentException("only implemented for wFlags=0");
            }

            BaseCodeHelper helper = GetHelper(iBase);

            // The minus sign is written first and the rest formats the absolute value, so whole
            // and frac are never negative.
            bool bRevSign = false;
            if (lVal < 0)
            {
                lVal = -lVal;
                bRevSign = true;
            }

            if (bRevSign)
            {
                szDest.Append("-");
            }

            long div = helper.DIV;
            long whole = lVal / div;
            long frac = lVal % div;

            // Codes below 97 write the raw integer as-is, with no scaling by DIV.
            if (iBase < 97)
            {
                szDest.Append(lVal);
                return szDest.Length;
            }

            if (helper.bPower2)
            {
                // Only 107, 108 and 115 reach this layout, since 109 to 112 are not marked
                // power-of-two. The fraction prints as PREC fixed digits after ' for 108 or ^
                // otherwise: 3184 in code 107 becomes "99^16", and 16 alone becomes "^16".
                if ((iBase >= 107 && iBase < 113)
                    || iBase == 115)
                {
                    string pattern = string.Format("D{0}", helper.PREC);
                    string strFrac = frac.ToString(pattern);
                    string strSep = (iBase == 108) ? "'" : "^";
                    if (whole == 0)
                    {
                        szDest.AppendFormat("{0}{1}", strSep, strFrac);
                    }
                    else
                    {
                        szDest.AppendFormat("{0}{1}{2}", whole, strSep, strFrac);
                    }
                }
                else
                {
                    // The other power-of-two codes (102, 103, 104, 106, 113, 114) print a reduced
                    // fraction. 29 in code 104 is "3 5/8", 2 in code 103 halves to "1/2", 4 in
                    // code 103 is "1", and zero prints "0".
                    while (frac % 2 == 0 && div > 1)
                    {
                        frac /= 2;
                        div /= 2;
                    }
                    if (whole != 0)
                    {
                        szDest.Append(whole);
                    }
                    if (whole != 0 && frac != 0)
                    {
                        szDest.Append(" ");
                    }
                    if (frac != 0)
                    {
                        szDest.AppendFormat("{0}/{1}", frac, div);
                    }
                    if (lVal == 0)
                    {
                        szDest.Append("0");
                    }
                }
            }
            else if (iBase == 116)
            {
                // An odd remainder gains a 5 and an even one a 0, so lVal 103 in code 116 (whole
                // 1, remainder 3) prints "1.35".
                if (frac % 2 != 0)
                {
                    frac = frac * 10 + 5;
                }
                else
                {
                    frac *= 10;
                }

                string strSep = ".";
                string strFrac = frac.ToString("D2");

                if (whole == 0)
                {
                    szDest.AppendFormat("{0}{1}", strSep, strFrac);
                }
                else
                {
                    szDest.AppendFormat("{0}{1}{2}", whole, strSep, strFrac);
                }
            }
            else if (iBase == 117)
            {
                string strSep = "^";
                // Code 117 counts 64ths: an odd remainder shows a trailing + and an even one a
                // trailing space. 6369 splits into whole 99 and remainder 33 and prints "99^16+".
                string strExtra = (frac % 2 == 0) ? " " : "+";
                frac /= 2;
                string strFrac = frac.ToString("D2");
                if (whole == 0)
                {
                    szDest.AppendFormat("{0}{1}{2}", strSep, strFrac, strExtra);
                }
                else
                {
                    szDest.AppendFormat("{0}{1}{2}{3}", whole, strSep, strFrac, strExtra);
                }
            }
            else if (iBase == 118)
            {
                // The remainder splits into 32nds (frac/4) and quarters of a 32nd (frac%4),
                // printed as .00, .25, .50 or .75 once the leading zero is trimmed. 12737 gives
                // "99-16.25"; the whole part is printed even when it is 0.
                long r = frac % 4;
                frac = frac / 4;
                string hexval = (r / 4.0).ToString("N2").TrimStart('0');
                string strSep = "-";
                string strFrac = frac.ToString("D2");

                szDest.AppendFormat("{0}{1}{2}{3}", whole, strSep, strFrac, hexval);
            }
            else if (iBase == 120)
            {
                string strSep = " ";
                // Code 120 counts 256ths: remainder/8 gives the 32nds and remainder%8 the extra
                // digit, shown as a space for 0 and + for 4. 25477 has remainder 133 and prints
                // "99 165", which BC_abtop reads back to the same value.
                long l = frac % 8;
                string strExtra = (l == 0) ? " " :
                    (l == 4) ? "+" : l.ToString();
                frac /= 8;
                string strFrac = frac.ToString("D2");
                if (whole == 0)
                {
                    szDest.AppendFormat("{0}{1}{2}", strSep, strFrac, strExtra);
                }
                else
                {
                    szDest.AppendFormat("{0}{1}{2}{3}", whole, strSep, strFrac, strExtra);
                }
            }
            else
            {
                // From code 105 upward, N{PREC} fixes the decimal places and commas are removed,
                // so 150 in code 109 gives "1.50". Below 105 the default double text is used, so
                // 15 in code 100 gives "150". A leading zero before the point is trimmed, so 50 in
                // code 109 gives ".50".
                double fPriceDouble = lVal * helper.FMUL;
                string szFormat = fPriceDouble.ToString();

                if (iBase >= 105) //treat all decimal values the same
                {
                    string pattern = string.Format("N{0}", helper.PREC);
                    szFormat = fPriceDouble.ToString(pattern);
                    //!!! remove commas
                    szFormat = szFormat.Replace(",", "");
                }

                if (szFormat.IndexOf('.') >= 0)
                {
                    szFormat = szFormat.TrimStart('0');
                }
                szDest.Append(szFormat);
            }

            return szDest.Length;
        }

        /// <summary>
        /// Removes commas and parses as long, returning 0 when the text is null, blank or not a
        /// whole number. The object overload of NullToBlankString turns null into "".
        /// </summary>
        private static long StringToCodedLongWithZeroBase(string sval)
        {
            long lVal = 0;

            long.TryParse(
                sval.NullToBlankString().Replace(",", ""),
                out lVal);

            return lVal;
        }

        /// <summary>
        /// Codes outside 0..254 and codes without a row both give null.
        /// </summary>
        private static BaseCodeHelper GetHelper(int code)
        {
            if (code >= 0 && code < 255)
            {
                return Helpers.Helpers[code];
            }
            return null;
        }

        /// <summary>
        /// Each row lists code, separator, PREC (printed fraction digits), MUL, DIV and the
        /// power-of-two flag, and value = raw*MUL/DIV. For example, code 109 has MUL 1 and DIV 100,
        /// while code 100 has MUL 10 and DIV 1. Codes not listed return null and count as invalid.
        /// </summary>
        private static BaseCodeHelper MakeHelper(int code)
        {
            ushort fcn = (ushort)code;
            switch (fcn)
            {
                case 0: return new BaseCodeHelper(fcn, ".", 1, 1, 1, false);
                case 1: return new BaseCodeHelper(fcn, "^", 1, 1, 2, true);
                case 2: return new BaseCodeHelper(fcn, "^", 1, 1, 4, true);
                case 3: return new BaseCodeHelper(fcn, "^", 1, 1, 8, true);
                case 4: return new BaseCodeHelper(fcn, "^", 2, 1, 16, true);
                case 5: return new BaseCodeHelper(fcn, "^", 2, 1, 32, true);
                case 6: return new BaseCodeHelper(fcn, "^", 2, 1, 64, true);
                case 7: return new BaseCodeHelper(fcn, "^", 3, 1, 128, true);
                case 8: return new BaseCodeHelper(fcn, "^", 3, 1, 256, true);
                case 9: return new BaseCodeHelper(fcn, "^", 3, 1, 512, true);
                case 10: return new BaseCodeHelper(fcn, "^", 3, 1, 1024, true);
                case 11: return new BaseCodeHelper(fcn, "^", 3, 1, 8 * 40, false);
                case 16: return new BaseCodeHelper(fcn, "^", 2, 1, 16 * 4, false);
                case 21: return new BaseCodeHelper(fcn, ".", 1, 1, 10, false);
                case 22: return new BaseCodeHelper(fcn, ".", 2, 1, 100, false);
                case 23: return new BaseCodeHelper(fcn, ".", 3, 1, 1000, false);
                case 24: return new BaseCodeHelper(fcn, ".", 4, 1, 10000, false);
                case 25: return new BaseCodeHelper(fcn, ".", 5, 1, 100000, false);
                case 26: return new BaseCodeHelper(fcn, ".", 6, 1, 1000000, false);
                case 27: return new BaseCodeHelper(fcn, ".", 7, 1, 10000000, false);
                case 28: return new BaseCodeHelper(fcn, ".", 8, 1, 100000000, false);
                case 29: return new BaseCodeHelper(fcn, ".", 9, 1, 1000000000, false);
                case 31: return new BaseCodeHelper(fcn, ".", 1, 10, 1, false);
                case 32: return new BaseCodeHelper(fcn, ".", 2, 100, 1, false);
                case 33: return new BaseCodeHelper(fcn, ".", 3, 1000, 1, false);
                case 34: return new BaseCodeHelper(fcn, ".", 4, 10000, 1, false);
                case 35: return new BaseCodeHelper(fcn, ".", 5, 100000, 1, false);
                case 36: return new BaseCodeHelper(fcn, ".", 6, 1000000, 1, false);
                case 37: return new BaseCodeHelper(fcn, ".", 7, 10000000, 1, false);
                case 38: return new BaseCodeHelper(fcn, ".", 8, 100000000, 1, false);
                case 97: return new BaseCodeHelper(fcn, ".", 4, 10000, 1, false);
                case 98: return new BaseCodeHelper(fcn, ".", 3, 1000, 1, false);
                case 99: return new BaseCodeHelper(fcn, ".", 2, 100, 1, false);
                case 100: return new BaseCodeHelper(fcn, ".", 1, 10, 1, false);
                case 101: return new BaseCodeHelper(fcn, ".", 1, 1, 1, false);
                case 102: return new BaseCodeHelper(fcn, "^", 1, 1, 2, true);
                case 103: return new BaseCodeHelper(fcn, "^", 1, 1, 4, true);
                case 104: return new BaseCodeHelper(fcn, "^", 1, 1, 8, true);
                case 105: return new BaseCodeHelper(fcn, ".", 1, 1, 10, false);
                case 106: return new BaseCodeHelper(fcn, "^", 2, 1, 16, true);
                case 107: return new BaseCodeHelper(fcn, "^", 2, 1, 32, true);
                case 108: return new BaseCodeHelper(fcn, "\\", 2, 1, 64, true);
                case 109: return new BaseCodeHelper(fcn, ".", 2, 1, 100, false);
                case 110: return new BaseCodeHelper(fcn, ".", 3, 1, 1000, false);
                case 111: return new BaseCodeHelper(fcn, ".", 4, 1, 10000, false);
                case 112: return new BaseCodeHelper(fcn, ".", 5, 1, 100000, false);
                case 113: return new BaseCodeHelper(fcn, "^", 3, 1, 128, true);
                case 114: return new BaseCodeHelper(fcn, "^", 3, 1, 256, true);
                case 115: return new BaseCodeHelper(fcn, "^", 1, 1, 8 * 40, true);
                case 116: return new BaseCodeHelper(fcn, ".", 2, 1, 100, false); //special handling
                case 117: return new BaseCodeHelper(fcn, "^", 2, 1, 16 * 4, false);
                case 118: return new BaseCodeHelper(fcn, "-", 4, 1, 128, false);
                case 119: return new BaseCodeHelper(fcn, ".", 6, 1, 1000000, false);
                case 120: return new BaseCodeHelper(fcn, "^", 3, 1, 256, false);
                case 121: return new BaseCodeHelper(fcn, "^", 7, 1, 10000000, false);
                case 122: return new BaseCodeHelper(fcn, "^", 8, 1, 100000000, false);
            }
            return null;
        }


        /// <summary>
        /// Its constructor fills all 255 slots (codes 0..254) by calling MakeHelper once per code,
        /// matching the bounds GetHelper checks.
        /// </summary>
        class HelperSet
        {

            #region Construction

            public HelperSet()
            {
                Helpers = new BaseCodeHelper[255];
                for (int i = 0; i < 255; i += 1)
                {
                    Helpers[i] = MakeHelper(i);
                }
            }

            #endregion

            public BaseCodeHelper[] Helpers;
        }
        #endregion
    }
}
#pragma warning restore 1591

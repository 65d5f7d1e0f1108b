using System;
using System.Data.SqlClient;
using MitaTia.Api.Exceptions;
using MitaTia.Api.Data.Raw;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// Price encapsulates the MitaTia price representation.
    /// </summary>
    public struct Price : IComparable, IComparable<Price>, IFormattable, IComparable<decimal>
    {
        /// <summary>
        /// Built with the cents base code, so Zero compares equal to any other zero price through
        /// DecimalValue, whatever its base code.
        /// </summary>
        private static Price _zero = new Price(0, Basecode.Cents);

        #region "Members"

        /// <summary>
        /// Coded integer value; its meaning depends entirely on _baseVal, so the two fields must
        /// always travel together.
        /// </summary>
        private readonly int _intVal;

        private readonly ushort _baseVal;

        #endregion

        /// <summary>
        /// Price struct constructor.
        /// </summary>
        /// <param name="val">Integer value of the price.</param>
        /// <param name="bc">Basecode of the price.</param>
        /// <exception cref="ToolkitInvalidBaseCodeException">
        /// Indicates an invalid basecode was passed.
        /// </exception>
        internal Price(int val, ushort bc)
        {
            // Only codes that have a helper in the 0..254 table are accepted; anything else would
            // give a zero divisor later.
            if ( !TBIsValidBaseCode(bc) )
            {
                throw new ToolkitInvalidBaseCodeException("Invalid base code!");
            }
            _intVal = val;
            _baseVal = bc;
        }

        /// <summary>
        /// Price struct constructor.
        /// </summary>
        /// <param name="val">Integer value of the price.</param>
        /// <param name="bc">Basecode of the price.</param>
        public Price(int val, Basecode bc)
            : this(val, bc.Code)
        {
        }

        /// <summary>
        /// Price struct constructor.
        /// </summary>
        /// <param name="val">Value of the price.</param>
        /// <param name="bc">Basecode of the price.</param>
        /// <exception cref="ToolkitInvalidBaseCodeException">
        /// Indicates an invalid basecode was passed.
        /// </exception>
        public Price(double val, Basecode bc)
        {
            Price prc;
            // The double goes through its string form first so the parser can pick up the exact
            // digits, for example 101.25 gives 10125, instead of a truncated product.
            if ( TryParse(val.ToString(CultureInfo.InvariantCulture), bc, out prc) )
            {
                _intVal = prc._intVal;
                _baseVal = prc._baseVal;
                return;
            }

            // Fallback truncates toward zero: 1.999 with divisor 100 gives 199, not 200.
            _intVal = (int)(val * TBGetBaseCodeDivisor(bc.Code));
            _baseVal = bc.Code;
            // The base code is checked after the fields are assigned because a struct constructor
            // must assign every field before it can throw. An invalid code still ends in the
            // exception.
            if ( !TBIsValidBaseCode(bc.Code) )
            {
                throw new ToolkitInvalidBaseCodeException("Invalid base code!");
            }
        }

        #region "Public Properties"

        /// <summary>
        /// Price struct equal to zero.
        /// </summary>
        public static Price Zero
        {
            get
            {
                return _zero;
            }
        }

        public int BaseCode
        {
            get
            {
                return Base;
            }
        }

        /// <summary>
        /// Get basecode of the current price.
        /// </summary>
        public ushort Base
        {
            get
            {
                return _baseVal;
            }
        }

        public int IntegerValue
        {
            get { return Int; }
        }


        /// <summary>
        ///  Get integer value of the current price.
        /// </summary>
        public int Int
        {
            get
            {
                return _intVal;
            }
        }

        /// <summary>
        /// Gets the value of the numerator for the current price.
        /// </summary>
        public int Numerator
        {
            get
            {
                // The multiplier is applied to the stored integer, so for codes with MUL greater
                // than 1 the numerator is larger than the coded value. For example, code 99 with a
                // value of 5 gives a numerator of 500.
                return Price.TBGetBaseCodeMultiplier(_baseVal) * _intVal;
            }
        }

        /// <summary>
        /// Gets the Value of the denominator for the current price.
        /// </summary>
        public int Denominator
        {
            get
            {
                return Price.TBGetBaseCodeDivisor(_baseVal);
            }
        }

        /// <summary>
        /// Gets the decimal value of the current price.
        /// </summary>
        public decimal DecimalValue
        {
            get
            {
                // Division is done in decimal, so fractional codes such as 32nds give exact
                // values. 33 in code 107 is 33/32 = 1.03125.
                return ((decimal)Numerator) / ((decimal)Denominator);
            }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Method to equate a Price object to another.
        /// </summary>
        /// <param name="operand1">Price p1</param>
        /// <param name="operand2">Price p2</param>
        /// <returns>true, if equal; false, otherwise</returns>
        /// <remarks>
        /// Comparison only dependent upon integer and basecode not symbol 
        /// </remarks>
        public static bool Equals(Object operand1, Object operand2)
        {
            // Two nulls are equal. A null compared with a non-null value is not equal.
            if (operand1 == null)
                return (operand2 == null);

            if (operand1.GetType() != typeof(Price))
                return false;

            return ((Price)operand1).Equals(operand2);
        }

        public override bool Equals(Object obj)
        {
            if (obj != null && obj is Price)
            {
                Price prc1 = (Price)obj;
                // Equality compares value, not encoding. 50 in code 109 (0.50) equals 32 in code
                // 107 (32/32 is 1, so these differ). 1/2 in code 102 equals 50 in code 109,
                // because both are 0.5.
                if (prc1.DecimalValue == DecimalValue)
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from DecimalValue, so prices that are equal across base codes hash
            // alike, as Equals requires.
            return DecimalValue.GetHashCode();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format and the provider are ignored, so every format string produces the same
            // base-code rendering.
            return ToString();
        }

        /// <summary>
        /// Returns string representation of the current price.
        /// </summary>
        /// <returns>String representation of this price.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(64);
            // Formatting is always done with wFlags 0, because the helper throws for any other
            // flag value.
            Price.TBFormatPriceEx(_intVal, _baseVal, sb, sb.Capacity, 0, "");
            return sb.ToString();
        }

        /// <summary>
        /// Tries to parse a string representation of a price, determining
        /// its base code from the string.
        /// </summary>
        /// <param name="str">String to convert to price.</param>
        /// <param name="prc">Output parameter to store resulting price in.</param>
        /// <returns>
        /// True if the parsing was successful, false if the parsing failed.
        /// </returns>
        public static bool TryParse(string str, out Price prc)
        {
            if (str == null)
            {
                throw new ArgumentNullException("string argument required");
            }
            // The literal "0" is returned as a cents zero, as the other overload does for the
            // same input.
            if (str.Equals("0"))
            {
                prc = new Price(0, Basecode.Cents);
                return true;
            }


            int iBase;
            int lVal;
            int ret = BC_abtop(str, out iBase, out lVal);
            if (ret == 0)
            {
                prc = new Price(0, Basecode.Cents);
                return false;
            }
            // The coded value comes back as a long and is narrowed to int, so values outside the
            // Int32 range wrap.
            prc = new Price((int)lVal, new Basecode((ushort)iBase));

            return true;
        }

        /// <summary>
        /// Tries to parse a string into a Price of a given base code.
        /// </summary>
        /// <param name="str">String to parse.</param>
        /// <param name="bc">Base code to parse to.</param>
        /// <param name="prc">Output parameter containig the converted string.</param>
        /// <returns>
        /// True if the conversion succeeded, false otherwise.
        /// </returns>
        public static bool TryParse(string str, Basecode bc, out Price prc)
        {
            if (str == null)
            {
                throw new ArgumentNullException("string argument required");
            }
            // Zero is always returned in cents, whatever bc was requested.
            if (str.Equals("0"))
            {
                prc = new Price(0, Basecode.Cents);
                return true;
            }

            int val = 0;
            int ret = BC_atop(str, bc.Code, ref val);
            if (ret == 0)
            {
                prc = new Price(0, Basecode.Cents);
                return false;
            }
            prc = new Price(val, bc);
            return true;
        }

        /// <summary>
        /// Parses string to a Price value using it's basecode.
        /// </summary>
        /// <param name="str">String to parse.</param>
        /// <returns> 
        /// Price object representing string passed as parameter.
        /// </returns>
        /// <exception cref="FormatException">Thrown when parsing fails.</exception>
        public static Price Parse(string str)
        {
            Price prc;
            if (!TryParse(str, out prc))
            {
                throw new FormatException("Cannot parse string as Price, bad format.");
            }
            return prc;
        }


        public int CompareTo(Price other)
        {
            return Decimal.Compare(DecimalValue, other.DecimalValue);
        }

        public static bool operator ==(Price operand1, object operand2)
        {
            return operand1.Equals(operand2);
        }

        public static bool operator !=(Price operand1, object operand2)
        {
            return !operand1.Equals(operand2);
        }

        public static bool operator >(Price operand1, object operand2)
        {
            // A boxed decimal is compared by value; for any other non-Price, CompareTo(object)
            // throws ToolkitException.
            if (operand2 is decimal)
                return operand1.CompareTo((decimal)operand2) > 0;
            return operand1.CompareTo(operand2) > 0;
        }

        public static bool operator <(Price operand1, object operand2)
        {
            if (operand2 is decimal)
                return operand1.CompareTo((decimal)operand2) < 0;
            return operand1.CompareTo(operand2) < 0;
        }


        public static implicit operator decimal(Price p)
        {
            return p.DecimalValue;
        }

        public int CompareTo(object obj)
        {
            try
            {
                // Unboxing throws when obj is null or not a Price. The catch turns both cases into
                // ToolkitException.
                Price prcOther = (Price)obj;

                decimal thisDecVal = this.DecimalValue;
                return thisDecVal.CompareTo(prcOther.DecimalValue);
            }
            catch
            {
                throw new ToolkitException("Unable to compare price to non-price");
            }
        }



        public int CompareTo(decimal other)
        {
            return Decimal.Compare(DecimalValue, other);
        }

        /// <summary>
        /// Checks if a given base code is a valid RTX base code.
        /// </summary>
        /// <param name="wBase">A base code to check.</param>
        /// <returns>True if the parameter is a valid RTX base code, false otherwise.</returns>
        public static bool TBIsValidBaseCode(ushort wBase)
        {
            return BaseCodeHelper.IsValidBaseCode(wBase);
        }

        /// <summary>
        /// Converts a price string to its integer value and base code.
        /// </summary>
        /// <param name="szval">Price string to convert.</param>
        /// <param name="iBase">
        /// Output parameter to use to store resulting base code.
        /// </param>
        /// <param name="lplVal">
        /// Output parameter to use to store the resulting integer portion of price.
        /// </param>
        /// <returns>
        /// True if the conversion was successful, false otherwise.
        /// </returns>
        public static int BC_abtop(string szval, out int iBase, out int lplVal)
        {
            long lVal;
            int ret = BaseCodeHelper.BC_abtop(szval, out iBase, out lVal);
            lplVal = (int)lVal;
            return ret;
        }

        /// <summary>
        /// Converts a price string to its internal coded integer value based
        /// on the basecode.
        /// </summary>
        /// <param name="szVal">Price string to convert.</param>
        /// <param name="iBase">Basecode to convert to.</param>
        /// <param name="lplVal">
        /// Output parameter to store the price as integer.
        /// </param>
        /// <returns>
        /// True if the conversion was successful, false otherwise.
        /// </returns>
        public static int BC_atop(string szVal, int iBase, ref int lplVal)
        {
            // Base code 116 can be formatted, but it cannot be converted to from a string.
            if (iBase == 116)
            {
                throw new ArgumentException("BC_atop not implemented for basecode 116 (tenths of quarters)");
            }

            int iBaseOut;
            long lVal;
            if (BaseCodeHelper.BC_abtop(szVal, out iBaseOut, out lVal) == 0)
            {
                return 0;
            }

            // The parsed value is rescaled from the base that was detected to the requested base.
            // The formula is value × MULout × DIVreq / (MULreq × DIVout). For example, "1.5"
            // detected as 15 in code 105 and converted to code 109 gives 15 × 1 × 100 / (1 × 10) =
            // 150.
            if (iBaseOut != iBase)
            {
                int nDivisor = TBGetBaseCodeMultiplier(iBase);
                int nOutDivisor = TBGetBaseCodeMultiplier(iBaseOut);
                int nDenominator = TBGetBaseCodeDivisor(iBase);
                int nOutDenominator = TBGetBaseCodeDivisor(iBaseOut);

                lVal *= nOutDivisor * nDenominator;
                // Integer division truncates, so detail that is finer than the target base is
                // dropped. For example, "1.125" converted to cents gives 112.
                lVal /= nDivisor * nOutDenominator;
            }
            lplVal = (int)lVal;
            return 1;
        }

        public static int TBFormatPriceEx(int lVal,
                       int iBase,
                       StringBuilder szDest,
                       int buffSize,
                       ushort wFlags,
                       string szCurr)
        {
            return BaseCodeHelper.TBFormatPriceEx(lVal, iBase, szDest, buffSize, wFlags, szCurr);
        }

        public static int TBGetBaseCodeDivisor(int iBase)
        {
            return (int)BaseCodeHelper.GetBaseCodeDivisor(iBase);
        }

        public static int TBGetBaseCodeMultiplier(int iBase)
        {
            return (int)BaseCodeHelper.GetBaseCodeMultiplier(iBase);
        }

        #endregion

        /// <summary>
        /// Constructor that takes price string.
        /// </summary>
        /// <param name="priceString">
        /// Price string to create the object from.
        /// </param>
        public Price(string priceString)
        {
            if (priceString == null)
            {
                throw new ToolkitArgumentNullException("null string passed to Price.Price()");
            }

            decimal decVal;
            // Any string that parses as a decimal zero, such as "0.00" or "-0", becomes a zero in
            // code 109 without going through the base-code parser.
            if (Decimal.TryParse(priceString, out decVal) && decVal == Decimal.Zero)
            {
                _intVal = 0;
                _baseVal = (ushort)109;
                return;
            }

            Price tmpPrice;
            if (Price.TryParse(priceString, out tmpPrice))
            {
                _intVal = tmpPrice._intVal;
                _baseVal = tmpPrice._baseVal;
            }
            else
            {
                throw new ToolkitArgumentException(string.Format("Cannot convert string '{0}' to price!", priceString));
            }
        }

        /// <summary>
        /// Constructor that takes price string and basecode.
        /// </summary>
        /// <param name="priceString">
        /// Price string to create the object from.
        /// </param>
        /// <param name="bc">Basecode to use when parsing the string.</param>
        public Price(string priceString, Basecode bc)
        {
            if (priceString == null)
            {
                throw new ToolkitArgumentNullException("nullptr string passed to Price.Price()");
            }

            decimal decVal;
            // A zero string keeps the requested base code here, unlike TryParse, which switches it
            // to cents.
            if (Decimal.TryParse(priceString, out decVal) && decVal == Decimal.Zero)
            {
                _intVal = 0;
                _baseVal = bc.Code;
                return;
            }

            Price tmpPrice;
            if (Price.TryParse(priceString, bc, out tmpPrice))
            {
                _intVal = tmpPrice._intVal;
                _baseVal = tmpPrice._baseVal;
            }
            else
            {
                throw new ToolkitArgumentException(string.Format("Cannot convert string '{0}' to price!", priceString));
            }
        }
    }
}

using System;

namespace MitaTia.Api.Data.Raw
{
    /// <summary>
    /// Wire type codes for raw fields; values must match the native side.
    /// </summary>
    public static class Mimedor4FieldTypes
    {
        // Type identifiers - don't change without updating C++ code!
        // (constants not declared as enumeration to get better sizeof behavior)
        public const ushort TYPE_DOUBLE = 1;
        /// <summary>
        /// TYPE_INT32 is an alias with the same value, so both names compare equal.
        /// </summary>
        public const ushort TYPE_LONG = 2;
        public const ushort TYPE_INT32 = 2;     // DEPRECATED, now named: TYPE_LONG
        public const ushort TYPE_SHORT = 3;
        public const ushort TYPE_INT16 = 3;     // DEPRECATED, now named: TYPE_SHORT
        public const ushort TYPE_PRICE = 5;
        public const ushort TYPE_STRING = 6;
        public const ushort TYPE_DATE = 7;
        public const ushort TYPE_TIME = 8;
        public const ushort TYPE_BLOB = 9;
        /// <summary>
        /// Each vector code is its scalar code plus 10, e.g. price 5 becomes 15.
        /// </summary>
        public const ushort TYPE_DOUBLE_VECTOR = 11;
        public const ushort TYPE_LONG_VECTOR = 12;
        public const ushort TYPE_INT32_VECTOR = 12;     // DEPRECATED, now named: TYPE_LONG_VECTOR
        public const ushort TYPE_SHORT_VECTOR = 13;
        public const ushort TYPE_INT16_VECTOR = 13;     // DEPRECATED, now named: TYPE_SHORT_VECTOR
        public const ushort TYPE_PRICE_VECTOR = 15;
        public const ushort TYPE_STRING_VECTOR = 16;
        public const ushort TYPE_DATE_VECTOR = 17;
        public const ushort TYPE_TIME_VECTOR = 18;
        public const ushort TYPE_BLOB_VECTOR = 19;
        public const ushort TYPE_QPRICE = 21;
        public const ushort TYPE_DATETIME = 22;
        public const ushort TYPE_MIMEDOR4 = 23;
        /// <summary>
        /// Int64 breaks the plus-10 rule: its vector is 34.
        /// </summary>
        public const ushort TYPE_INT64 = 24;
        public const ushort TYPE_INT64_VECTOR = 34;

        // (for symmetry with the C++ enumeration)
        public const ushort TYPE_BLANK = 99;
        /// <summary>
        /// TYPE_BLANK and TYPE_ERROR sit outside the data ranges so they never collide with real
        /// types.
        /// </summary>
        public const ushort TYPE_ERROR = 101;
    } // Mimedor4FieldTypes   
}

using System;
using System.Collections;
using System.Collections.Generic;

using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Data
{
	/// <summary>
	/// Describes a particular element of data.   The element can be
	/// of type double, string, int, Price, date, time... we try to get is to
	/// what you want :)
	/// </summary>
	public class Field : IField
	{
		object m_pValue;
		FieldType m_type;
		FieldInformation m_pFieldInfo;

		/// <summary>
		/// Overrides the mechanism for determing if equals... should work correctly
		/// </summary>
		/// <param name="operand"></param>
		/// <returns></returns>
		public override bool Equals(object operand)
		{
			// Equality means CompareTo returns 0; an int or long value is unequal to any value
			// of another type.
			object other = Value(operand);
			if ((m_pValue is int || m_pValue is long) && !(other is int || other is long))
				return false;
			return CompareTo(operand) == 0;
		}

		/// <summary>
		/// Access the hash code... for fields only will not implement... sorry.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The base hash is per instance, so two Fields that Equals calls equal may hash
			// differently; they do not work as dictionary keys by value.
			return base.GetHashCode();
		}

		/// <summary>
		/// Static version of the equals comparison...
		/// </summary>
		/// <param name="operand1"></param>
		/// <param name="operand2"></param>
		/// <returns></returns>
		public static bool Equals(object operand1, object operand2)
		{
			// A null first operand throws NullReferenceException.
			return operand1.Equals(operand2);
		}

		private delegate int CmpFn<T>(T a, T b);

		/// <summary>
		/// Used in the .NET API to compare values...
		/// </summary>
		/// <param name="operand"></param>
		/// <returns></returns>
		public int CompareTo(object operand)
		{
			// A null value is equal only to null, and sorts after any non-null value.
			if (m_pValue == null)
			{
				// The operand may be a Field or a bare value; Value() unwraps either form.
				if (Field.Value(operand) == null)
					return 0;
				else
					return 1;
			}
			if (Field.Value(operand) == null)
				return -1;
			if (m_pValue.GetType() == typeof(string))
				return ((string)m_pValue).CompareTo(Value(operand));
			if (m_pValue.GetType() == typeof(int) && Value(operand) is long)
				return ((long)(int)m_pValue).CompareTo((long)Value(operand));
			if (m_pValue.GetType() == typeof(int))
				return ((int)m_pValue).CompareTo((int)Value(operand));
			if (m_pValue.GetType() == typeof(long))
				return ((long)m_pValue).CompareTo(Value(operand) is int ? (int)Value(operand) : (long)Value(operand));
			if (m_pValue.GetType() == typeof(FieldError))
				return ((int)(FieldError)m_pValue).CompareTo((int)(FieldError)Value(operand));
			if (m_pValue.GetType() == typeof(double))
				return ((double)m_pValue).CompareTo(Value(operand));
			if (m_pValue.GetType() == typeof(TimeSpan))
				return ((TimeSpan)m_pValue).CompareTo(Value(operand));
			if (m_pValue.GetType() == typeof(DateTime))
				return ((DateTime)m_pValue).CompareTo(Value(operand));
			if (m_pValue.GetType() == typeof(Price))
				return ((Price)m_pValue).CompareTo(Value(operand));

			if (m_pValue.GetType() == typeof(int[]))
				return CompareArray2<int>(m_pValue, Value(operand), delegate(int a, int b) { return a.CompareTo(b); });
			if (m_pValue.GetType() == typeof(long[]))
				return CompareArray2<long>(m_pValue, Value(operand), delegate(long a, long b) { return a.CompareTo(b); });
			if (m_pValue.GetType() == typeof(string[]))
				return CompareArray<string>(m_pValue, Value(operand));
			if (m_pValue.GetType() == typeof(double[]))
			{
				// A hand-written comparer treats NaN as equal to everything, unlike
				// double.CompareTo.
				return CompareArray2<double>(m_pValue, Value(operand),
						delegate(double a, double b) 
						{ 
							if (a < b) return -1;
							if (a > b) return 1;
							return 0;
						});
			}
			if (m_pValue.GetType() == typeof(DateTime[]))
				return CompareArray<DateTime>(m_pValue, Value(operand));
			if (m_pValue.GetType() == typeof(TimeSpan[]))
				return CompareArray<TimeSpan>(m_pValue, Value(operand));
			if (m_pValue.GetType() == typeof(byte[]))
				return CompareArray2<byte>(m_pValue, Value(operand), delegate(byte a, byte b) { return a.CompareTo(b); });
			if (m_pValue.GetType() == typeof(Price[]))
				return CompareArray<Price>(m_pValue, Value(operand));

			// Reached for value types with no branch above, such as a short.
			throw new ToolkitException(String.Format("Comparison not defined for Field with type {0}", m_type));
		}

		private int CompareArray<T>(object a, object b) where T : IComparable
		{
			T[] arrayA = (T[])a;
			T[] arrayB = (T[])b;
			int lenA = arrayA.Length;
			int lenB = arrayB.Length;
			// Arrays are ordered by length first; items are compared only when the lengths match.
			// For example, {9} sorts before {1,2}.
			int ret = lenA < lenB ? -1 : (lenA > lenB ? 1 : 0);
			for (int i = 0; i < arrayA.Length && ret == 0; i++)
				ret = arrayA[i].CompareTo(arrayB[i]);
			return ret;
		}

		/// <summary>
		/// Same ordering as CompareArray, but for element types compared through a supplied
		/// function instead of IComparable.
		/// </summary>
		private int CompareArray2<T>(object a, object b, CmpFn<T> fn)
		{
			T[] arrayA = (T[])a;
			T[] arrayB = (T[])b;
			int lenA = arrayA.Length;
			int lenB = arrayB.Length;
			int ret = lenA < lenB ? -1 : (lenA > lenB ? 1 : 0);
			for (int i = 0; i < arrayA.Length && ret == 0; i++)
				ret = fn(arrayA[i], arrayB[i]);
			return ret;
		}
		/// <summary>
		/// Constructor to create a Field which refers to a particular FieldInformation row from the xml document.
		/// </summary>
		/// <param name="fieldInfo">what field this should be</param>
		/// <param name="type">the data type for the value</param>
		/// <param name="value">the actual value being defined</param>
		public Field(FieldInformation fieldInfo, FieldType type, object value)
		{
			Init(fieldInfo, type, value);
		}

		/// <summary>
		/// Constructor to create a Field which refers to the xml document name exactly
		/// </summary>
		/// <param name="fieldName">the field this Field object refers to (some type of XML field name)</param>
		/// <param name="type">the data type for the value</param>
		/// <param name="value">the actual value being defined</param>
		public Field(string fieldName, FieldType type, object value)
		{
			// The name is not checked here; if the lookup gives null, Init throws
			// ToolkitArgumentNullException.
			FieldInformation fieldInfo = FieldInformation.GetFieldInformation(fieldName);
			Init(fieldInfo, type, value);
		}

		/// <summary>
		/// User friendly printing of the string value of the element... all types are or can
		/// be negotiated to strings for nice printing/logging.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ToString(null, null);
		}

		/// <summary>
		/// Implement the IFormattable interface to allow clients to use the built in
		/// framework formatting structures and behvaiors to print the object.  
		/// </summary>
		/// <param name="format">the format string (see documentation above for available options)</param>
		/// <param name="formatProvider">the format parser object (must be a NumberFormatInfo or a DateFormatInfo... if null uses defaults</param>
		/// <returns>the formatted string to convert/export/or display</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// An empty value prints as an empty string, not as "null".
			if (m_pValue == null)
				return "";
			// Formattable values honour the format and provider; any other value ignores both.
			IFormattable format2 = m_pValue as IFormattable;
			if (format2 != null)
				return format2.ToString(format, formatProvider);
			return m_pValue.ToString();
		}

		/// <summary>
		/// Allow a Field to be freely converted to a String if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator string(Field f)
		{
			return f.StringValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to a double if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator double(Field f)
		{
			return f.DoubleValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to a Price if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator Price(Field f)
		{
			return f.PriceValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to an int if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator int(Field f)
		{
			return f.IntValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to a long if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator long(Field f)
		{
			return f.LongValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to a TimeSpan if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator TimeSpan(Field f)
		{
			return f.TimeValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to a DateTime if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator DateTime(Field f)
		{
			return f.DateValue;
		}

		/// <summary>
		/// Allow a Field to be freely converted to a FieldError if desired...
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static explicit operator FieldError(Field f)
		{
			return f.ErrorValue;
		}

		#region Properties
		/// <summary>
		/// Gets the field's name in the XML...
		/// </summary>
		public string Name
		{
			get { return m_pFieldInfo.Name; }
		}

		/// <summary>
		/// Gets the supporting FieldInformation
		/// </summary>
		public FieldInformation FieldInfo
		{
			get { return m_pFieldInfo; }
		}

		/// <summary>
		/// Gets the value type
		/// </summary>
		public FieldType Type
		{
			get { return m_type; }
		}

		/// <summary>
		/// Gets the number of elements in the field (if a scalar... returns 1).
		/// </summary>
		public int Elements
		{
			get
			{
				// Vector is treated as a flag bit shared by all vector types.
				if ((m_type & FieldType.Vector) != 0)
				{
					IList list = (IList)m_pValue;
					// A null vector value reaches this check; a value that is not an IList throws
					// InvalidCastException at the cast above.
					if (list == null)
						throw new ToolkitException("Value of field market with vector type cannot be cast into IList");
					return list.Count;
				}
				return 1;
			}
		}
		#endregion

		/// <summary>
		/// Return the field's value as a string
		/// </summary>
		public string StringValue
		{
			get
			{
				// Non-string values fall back to their ToString text, so this never returns null.
				string ret = GetScalar<string>(null);

				if (ret == null)
				{
					ret = this.ToString();
				}
				return ret;
			}
		}

		/// <summary>
		/// Get the value as a vector of strings
		/// </summary>
		public string[] StringVectorValue
		{
			get { return GetArray<string>(); }
		}

		/// <summary>
		/// Get the value as a double
		/// </summary>
		public double DoubleValue
		{
			// Scalar getters never convert: a value of a different runtime type gives the default,
			// for example an int field reads as 0.0 here.
			get { return GetScalar<double>(0.0); }
		}

		/// <summary>
		/// Get the value as a vector of doubles
		/// </summary>
		public double[] DoubleVectorValue
		{
			get { return GetArray<double>(); }
		}

		/// <summary>
		/// Get the value as a price
		/// </summary>
		public Price PriceValue
		{
			get { return GetScalar<Price>(Price.Zero); }
		}

		/// <summary>
		/// Get the value as a vector of prices
		/// </summary>
		public Price[] PriceVectorValue
		{
			get { return GetArray<Price>(); }
		}

		/// <summary>
		/// Get the value as an int
		/// </summary>
		public int IntValue
		{
			get 
			{
				// Init can store an IntScalar request as LongScalar, so other types are read as
				// long and narrowed.
				if (m_type == FieldType.IntScalar)
					return GetScalar<int>(0);
				else
				{
					long lr = GetScalar<long>(0);
					// Masking then comparing keeps only values that fit in an int; for example
					// 5000000000 does not fit and gives 0, and -1 round-trips.
					int ir = (int)(lr & (0xFFFFFFFF));
					if ((long)ir != lr)
						return 0;
					return ir;
				}

			}
		}

		/// <summary>
		/// Get the value as an vector of ints
		/// </summary>
		public int[] IntVectorValue
		{
			get { return GetArray<int>(); }
		}

		/// <summary>
		/// Get the value as a long
		/// </summary>
		public long LongValue
		{
			get
			{
				if (m_type == FieldType.LongScalar)
					return GetScalar<long>(0);
				// Any type but LongScalar is read as int, and a non-int value gives 0.
				return GetScalar<int>(0);
			}
		}

		/// <summary>
		/// Get the value as a vector of longs
		/// </summary>
		public long[] LongVectorValue
		{
			get { return GetArray<long>(); }
		}

		/// <summary>
		/// Get the value as a TimeSpan
		/// </summary>
		public TimeSpan TimeValue
		{
			get { return GetScalar<TimeSpan>(TimeSpan.Zero); }
		}

		/// <summary>
		/// Get the value as a vector of TimeSpans
		/// </summary>
		public TimeSpan[] TimeVectorValue
		{
			get { return GetArray<TimeSpan>(); }
		}

		/// <summary>
		/// Get the value as a DateTime
		/// </summary>
		public DateTime DateValue
		{
			get { return GetScalar<DateTime>(DateTime.MinValue); }
		}

		/// <summary>
		/// Get the DateTime as a vector of DateTimes
		/// </summary>
		public DateTime[] DateVectorValue
		{
			get { return GetArray<DateTime>(); }
		}

		/// <summary>
		/// Get the value as a FieldError
		/// </summary>
		public FieldError ErrorValue
		{
			get { return GetScalar<FieldError>(FieldError.InvalidData); }
		}

		/// <summary>
		/// Get the native MIMEDOR 4 bit representation of the field as a blob
		/// </summary>
		public byte[] BlobValue
		{
			// Returns the stored bytes only when the value is a byte[]; otherwise an empty array.
			get { return GetArray<byte>(); }
		}
		
		T[] GetArray<T>()
		{
			// Array getters return the stored array itself, not a copy, and never return null.
			if (m_pValue == null)
				return new T[0];
			if (m_pValue.GetType() == typeof(T[]))
				return (T[])m_pValue;
			return new T[0];
		}

		T GetScalar<T>(T def)
		{
			if (m_pValue == null)
				return def;
			// An exact type match is required, so derived or boxed-convertible types fall to the
			// default.
			if (m_pValue.GetType() == typeof(T))
				return (T)m_pValue;
			return def;
		}

		// builds the error thrown when the value cannot be stored as the requested type
		static ToolkitArgumentException UnsupportedValue(FieldType type, object value)
		{
			// A null value throws NullReferenceException here instead of the intended argument
			// error.
			return new ToolkitArgumentException(String.Format("Unable to create field of type {0} from .net type {1}!", type, value.GetType().ToString()));
		}

		void Init(FieldInformation fieldInfo, FieldType type, object value)
		{
			// The switch below calls value.GetType() in most cases, so a null value throws
			// NullReferenceException except for EmptyScalar.
			if (fieldInfo == null)
				throw new ToolkitArgumentNullException("Passed null FieldInformation to Field.Init constructor.");
			m_pFieldInfo = fieldInfo;
			// Several cases store a different FieldType from the one requested, so the Type
			// property may differ from the constructor argument.
			switch (type)
			{
				case FieldType.Mimedor4Scalar:
					if (value.GetType() != typeof(byte[]))	// no value checking is done ; default error case
						throw UnsupportedValue(type, value);
					Store(type, value);
					break;
				case FieldType.BlobScalar:
					if (value.GetType() != typeof(byte[]))	// no value checking is done	; default error case
						throw UnsupportedValue(type, value);
					Store(type, value);
					break;
				case FieldType.DoubleScalar:
					if (value.GetType() == typeof(double))
						Store(type, value);
					else if (value.GetType() == typeof(int))
					{
						int n = (int)value;
						Store(type, (double)n);
					}
					else if (value.GetType() == typeof(decimal))
					{
						decimal d = (decimal)value;
						Store(type, (double)d);
					}
					else if (value.GetType() == typeof(String))
					{
						string s = (string)value;
						// Double.Parse uses the current culture, so the decimal separator depends
						// on the machine.
						Store(type, Double.Parse(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.LongScalar:
					if (value.GetType() == typeof(long))
						Store(type, value);
					else if (value.GetType() == typeof(int))
					{
						long n = (int)value;
						Store(type, n);
					}
					else if (value.GetType() == typeof(short))
					{
						long n = (short)value;
						Store(type, n);
					}
					else if (value.GetType() == typeof(string))
					{
						string s = (string)value;
						Store(type, Int64.Parse(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.IntScalar:
					// An int request holding a long becomes a LongScalar rather than being
					// narrowed.
					if (value.GetType() == typeof(long))
					{
						// long values are stored as a long
						Store(FieldType.LongScalar, (long)value);
					}
					else if (value.GetType() == typeof(int))
						Store(type, value);
					else if (value.GetType() == typeof(short))
					{
						int n = (short)value;
						Store(type, n);
					}
					else if (value.GetType() == typeof(string))
					{
						string s = (string)value;
						// Fields flagged LongInt are always stored as long, even when the text
						// would fit in an int.
						if (m_pFieldInfo.LongInt == true)
						{
							// if required store it as a long
							Store(FieldType.LongScalar, Int64.Parse(s));
							break;
						}

						int n = 0;
						// Text too large for an int falls back to a long; text that is not a
						// number throws FormatException from Int64.Parse.
						if (Int32.TryParse(s, out n))
							Store(type, n);
						else
							Store(FieldType.LongScalar, Int64.Parse(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.PriceScalar:
					if (value.GetType() == typeof(Price))
						Store(type, value);
					else if (value.GetType() == typeof(string))
					{
						string s = (string)value;
						Store(type, new Price(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.DateScalar:
					if (value.GetType() == typeof(DateTime))
						Store(type, value);
					else if (value.GetType() == typeof(string))
					{
						string s = (string)value;
						Store(type, DateTime.Parse(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.TimeScalar:
					if (value.GetType() == typeof(TimeSpan))
						Store(type, value);
					else if (value.GetType() == typeof(string))
					{
						string s = (string)value;
						Store(type, TimeSpan.Parse(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.ErrorScalar:
					{
						Type t = value.GetType();
						if (t == typeof(FieldError))
							Store(type, value);
						else if (t == typeof(Int32))
						{
							// Numeric errors go through FieldErrorUtils.FromInt rather than a
							// direct cast.
							FieldError fe = FieldErrorUtils.FromInt((int)value);
							Store(type, fe);
						}
						else if (t == typeof(string))
						{
							string s = (string)value;
							Store(type, Enum.Parse(typeof(FieldError), s));
						}
						else
						{
							// Any other numeric type goes through Convert.ToInt32, which throws
							// for types it cannot convert.
							FieldError fe = FieldErrorUtils.FromInt(System.Convert.ToInt32(value));
							Store(type, fe);
						}
					}
					break;
				case FieldType.EmptyScalar:
					// The given value is ignored; an empty field always holds null.
					Store(type, null);
					break;
				case FieldType.StringScalar:
					// Any non-string value is kept as its ToString text, so this type never throws
					// on mismatch.
					if (value.GetType() == typeof(string))
						Store(type, value);
					else
						Store(type, value.ToString());
					break;
				case FieldType.DateVec:
					if (value.GetType() == typeof(DateTime[]))
						Store(type, value);
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.DoubleVec:
					if (value.GetType() == typeof(double[]))
						Store(type, value);
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.LongVec:
					if (value.GetType() == typeof(long[]))
						Store(type, value);
					else if (value.GetType() == typeof(int[]))
					{
						int[] iv = (int[])value;
						long[] lv = new long[iv.Length];
						for (int i = 0; i < iv.Length; i++)
							lv[i] = iv[i];
						Store(type, lv);
					}
					else if (value.GetType() == typeof(short[]))
					{
						short[] iv = (short[])value;
						long[] lv = new long[iv.Length];
						for (int i = 0; i < iv.Length; i++)
							lv[i] = iv[i];
						Store(type, lv);
					}
					else if (value.GetType() == typeof(string))
					{
						// this should get serialized out as an int64 via ToString (even though it's done with data stored in a string)
						string s = (string)value;
						// A single number is stored under the LongVec type, so vector getters
						// return empty and Elements throws InvalidCastException.
						Store(type, Int64.Parse(s));
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.IntVec:
					if (value.GetType() == typeof(int[]))
						Store(type, value);
					else if (value.GetType() == typeof(short[]))
					{
						short[] iv = (short[])value;
						int[] lv = new int[iv.Length];
						for (int i = 0; i < iv.Length; i++)
							lv[i] = iv[i];
						Store(type, lv);
					}
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.PriceVec:
					if (value.GetType() == typeof(Price[]))
						Store(type, value);
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.StringVec:
					if (value.GetType() == typeof(string[]))
						Store(type, value);
					else
						throw UnsupportedValue(type, value);
					break;
				case FieldType.TimeVec:
					if (value.GetType() == typeof(TimeSpan[]))
						Store(type, value);
					else
						throw UnsupportedValue(type, value);
					break;
				default:
					throw UnsupportedValue(type, value);
			}
		}

		/// <summary>
		/// Type and value are always set together so the pair stays consistent.
		/// </summary>
		void Store(FieldType type, object pValue)
		{
			m_type = type;
			m_pValue = pValue;
		}

		// do not call this typically!
		// this is considered legacy support for INTERNAL usage (internal to the toolkit api library)
		// for dealing with MIMEDOR4 types
		/// <summary>
		/// Allows the toolkit developer to strip off the wrapping Field type and access the naked underlying .NET types
		/// supporting the value (used for performance critical and internal convenience).
		/// </summary>
		/// <param name="operand">the object instance to access</param>
		/// <returns>the underlying object implementation for the value</returns>
		public static object Value(object operand)
		{
			if (operand == null)
				return null;
			// Only the exact Field type is unwrapped; any other object, even one implementing
			// IField, is returned as given.
			if (operand.GetType() == typeof(Field))
				return ((Field)operand).m_pValue;
			return operand;
		}
	}
}

/*
 * Wraps one raw field value together with a numeric type code, so that callers can move values in
 * and out using plain C# conversions. Converting a CLR value to FieldValue builds a
 * SpecFieldValue<T> tagged with the matching RawFieldType code. Converting back checks that code
 * and reads the typed value. A mismatched code throws InvalidCastException. A null FieldValue
 * throws for non-nullable targets but yields null for nullable targets and for string.
 */
using System;

namespace MitaTia.Api.Data.Raw
{
    public abstract class FieldValue : ICloneable
    {
        /// <summary>
        /// Type code from RawFieldType. Every outward conversion tests this code rather than the
        /// runtime type, so it must agree with the T of the SpecFieldValue&lt;T&gt; that holds it.
        /// </summary>
        protected ushort m_ft;
        protected FieldValue(ushort type)
        {
            m_ft = type;
        }

        /// <summary>
        /// Example: a FieldValue built from 42 carries code Int32 and converts back to 42. The same
        /// value converted to long throws InvalidCastException, because no widening is attempted.
        /// </summary>
        public static implicit operator int(FieldValue fv)
        {
            if (fv == null)
            {
                throw new NullReferenceException();
            }

            if (fv.m_ft == RawFieldType.Int32)
            {
                // The as-cast yields null if the code says Int32 but the object is not a
                // SpecFieldValue<int>. That mismatch would surface here as a
                // NullReferenceException rather than an invalid cast.
                return (fv as SpecFieldValue<int>).Value;
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// Nullable form: a null FieldValue passes through as null instead of throwing, but a wrong
        /// type code still throws.
        /// </summary>
        public static implicit operator int?(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.Int32)
            {
                return (fv as SpecFieldValue<int>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator long(FieldValue fv)
        {
            if (fv == null)
            {
                throw new NullReferenceException();
            }

            if (fv.m_ft == RawFieldType.Int64)
            {
                return (fv as SpecFieldValue<long>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator long?(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.Int64)
            {
                return (fv as SpecFieldValue<long>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator double(FieldValue fv)
        {
            if (fv == null)
            {
                throw new NullReferenceException();
            }

            if (fv.m_ft == RawFieldType.Double)
            {
                return (fv as SpecFieldValue<double>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator double?(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.Double)
            {
                return (fv as SpecFieldValue<double>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator short(FieldValue fv)
        {
            if (fv == null)
            {
                throw new NullReferenceException();
            }

            if (fv.m_ft == RawFieldType.Int16)
            {
                return (fv as SpecFieldValue<short>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator short?(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.Int16)
            {
                return (fv as SpecFieldValue<short>).Value;
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// Date and Time are separate codes: a DateTime converts only from Date, and a TimeSpan
        /// only from Time.
        /// </summary>
        public static implicit operator DateTime(FieldValue fv)
        {
            if (fv == null)
            {
                throw new NullReferenceException();
            }

            if (fv.m_ft == RawFieldType.Date)
            {
                return (fv as SpecFieldValue<DateTime>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator DateTime?(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.Date)
            {
                return (fv as SpecFieldValue<DateTime>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator TimeSpan(FieldValue fv)
        {
            if (fv == null)
            {
                throw new NullReferenceException();
            }

            if (fv.m_ft == RawFieldType.Time)
            {
                return (fv as SpecFieldValue<TimeSpan>).Value;
            }

            throw new InvalidCastException();
        }

        public static implicit operator TimeSpan?(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.Time)
            {
                return (fv as SpecFieldValue<TimeSpan>).Value;
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// String has no non-nullable form, so null maps to null. Codes such as Price, Blob, Error
        /// or any vector code match no branch in any operator here, so converting such a value
        /// throws InvalidCastException.
        /// </summary>
        public static implicit operator string(FieldValue fv)
        {
            if (fv == null)
            {
                return null;
            }

            if (fv.m_ft == RawFieldType.String)
            {
                return (fv as SpecFieldValue<string>).Value;
            }

            throw new InvalidCastException();
        }


        /// <summary>
        /// Each inward conversion creates a new SpecFieldValue&lt;T&gt; and pairs T with its code,
        /// so that the outward conversions above can read it back.
        /// </summary>
        public static implicit operator FieldValue(int val)
        {
            return new SpecFieldValue<int>(val, RawFieldType.Int32);
        }

        /// <summary>
        /// A null nullable input produces a null FieldValue, not a wrapper holding null. This is
        /// what lets the nullable outward conversions round-trip null.
        /// </summary>
        public static implicit operator FieldValue(int? val)
        {
            if (val == null)
            {
                return null;
            }

            return new SpecFieldValue<int>((int)val, RawFieldType.Int32);
        }

        public static implicit operator FieldValue(long val)
        {
            return new SpecFieldValue<long>(val, RawFieldType.Int64);
        }

        public static implicit operator FieldValue(long? val)
        {
            if (val == null)
            {
                return null;
            }

            return new SpecFieldValue<long>((long)val, RawFieldType.Int64);
        }

        public static implicit operator FieldValue(short val)
        {
            return new SpecFieldValue<short>(val, RawFieldType.Int16);
        }

        public static implicit operator FieldValue(short? val)
        {
            if (val == null)
            {
                return null;
            }

            return new SpecFieldValue<short>((short)val, RawFieldType.Int16);
        }

        public static implicit operator FieldValue(double val)
        {
            return new SpecFieldValue<double>(val, RawFieldType.Double);
        }

        public static implicit operator FieldValue(double? val)
        {
            if (val == null)
            {
                return null;
            }

            return new SpecFieldValue<double>((double)val, RawFieldType.Double);
        }

        public static implicit operator FieldValue(DateTime val)
        {
            return new SpecFieldValue<DateTime>(val, RawFieldType.Date);
        }

        public static implicit operator FieldValue(DateTime? val)
        {
            if (val == null)
            {
                return null;
            }

            return new SpecFieldValue<DateTime>((DateTime)val, RawFieldType.Date);
        }

        public static implicit operator FieldValue(TimeSpan val)
        {
            return new SpecFieldValue<TimeSpan>(val, RawFieldType.Time);
        }

        public static implicit operator FieldValue(TimeSpan? val)
        {
            if (val == null)
            {
                return null;
            }
            return new SpecFieldValue<TimeSpan>((TimeSpan)val, RawFieldType.Time);
        }

        public static implicit operator FieldValue(string val)
        {
            if (val == null)
            {
                return null;
            }
            return new SpecFieldValue<string>(val, RawFieldType.String);
        }

        /// <summary>
        /// Untyped access to the held value. Setting it casts to T, so storing a boxed int into a
        /// SpecFieldValue&lt;long&gt; throws InvalidCastException.
        /// </summary>
        public abstract object GenericValue { get; set; }

        /// <summary>
        /// Returns a new wrapper with the same value and type code. For a reference value such as a
        /// string, both wrappers share the same object.
        /// </summary>
        public abstract object Clone();
    }


    /// <summary>
    /// Concrete holder for one value of type T. The type code is passed in separately and is not
    /// checked against T here.
    /// </summary>
    class SpecFieldValue<T> : FieldValue
    {
        private T m_t;

        public SpecFieldValue(T val, ushort type)
            : base(type)
        {
            m_t = val;
        }

        public override object Clone()
        {
            return new SpecFieldValue<T>(m_t, m_ft);
        }

        /// <summary>
        /// Value and GenericValue read and write the same field, so a change made through either
        /// one is visible through the other.
        /// </summary>
        public T Value { get { return m_t; } set { m_t = value; } }

        public override object GenericValue
        {
            get { return m_t; }
            set { m_t = (T)value; }
        }
    }


    /// <summary>
    /// Numeric codes for raw field kinds. Only Double, Int32, Int16, String, Date, Time and Int64
    /// have FieldValue conversions.
    /// </summary>
    class RawFieldType
    {
        public const ushort Double = 1;
        public const ushort Int32 = 2;
        public const ushort Int16 = 3;
        public const ushort Price = 5;
        public const ushort String = 6;
        public const ushort Date = 7;
        public const ushort Time = 8;
        public const ushort Blob = 9;
        public const ushort Int64 = 24;
        public const ushort Error = 101;

        public const ushort DoubleVector = 11;
        public const ushort Int32Vector = 12;
        public const ushort Int16Vector = 13;
        public const ushort PriceVector = 15;
        public const ushort StringVector = 16;
        public const ushort DateVector = 17;
        public const ushort TimeVector = 18;
        public const ushort BlobVector = 19;
        public const ushort Int64Vector = 34;

        public const ushort Mimedor4 = 23;
        public const ushort Blank = 99;

        /// <summary>
        /// Private constructor, so the class only groups constants and cannot be instantiated from
        /// outside.
        /// </summary>
        private RawFieldType()
        {
        }
    }
}

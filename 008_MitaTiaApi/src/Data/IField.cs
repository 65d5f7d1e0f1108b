using System;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// Interface for a field in a data block.  Includes a reference to the dynafield
    /// information and actual underlying data.
    /// </summary>
    public interface IField : IComparable, IFormattable
    {
        /// <summary>
        /// Retrieves the public name attribute of this field from the dynafield database.
        /// </summary>
        /// <returns>Public name.</returns>
        string Name { get; }

        /// <summary>
        /// Retrieves the dynafield information object for this field.
        /// </summary>
        /// <returns>Field information object for this field.</returns>
        FieldInformation FieldInfo { get; }

        /// <summary>
        /// Retrieves data content type for this field.
        /// </summary>
        /// <returns>Type of data contained in this field.</returns>
        FieldType Type { get; }

        /// <summary>
        /// Retrieves number of data elements stored in this field instance.
        /// </summary>
        /// <returns>Number of data elements.</returns>
        int Elements { get; }

        // value

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as a string, or null if field is not type StringScalar.</returns>
        string StringValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as a string array, or null if field is not type StringVec.</returns>
        string[] StringVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as a real number, or <see cref="Double.MinValue"/> if field is not
        /// type DoubleScalar.</returns>
        double DoubleValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as a real number array, or null if field is not type DoubleVector.</returns>
        double[] DoubleVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as a <see cref="Price"/> object, or <see cref="Price.Empty"/> if field is not type
        /// PriceScalar.</returns>
        Price PriceValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as a <see cref="Price"/> object array, or null is field is not type
        /// Price Vector.</returns>
        Price[] PriceVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as an integer, or <see cref="Int32.MinValue"/> if the field is not
        /// type IntScalar.</returns>
        int IntValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as an integer array, or null if the field is not type IntVec.</returns>
        int[] IntVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as a long integer, or <see cref="Int64.MinValue"/> if
        /// the field is not type LongScalar</returns>
        long LongValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as a long integer array, or null if the field is not type
        /// Int64Vec.</returns>
        long[] LongVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field valued as a time of day (not relative to any particular date),
        /// or <see cref="TimeSpan.MinValue"/> if the field is not type TimeScalar.</returns>
        TimeSpan TimeValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as a timespan array, or null if the field is not 
        /// type TimeVec.</returns>
        TimeSpan[] TimeVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as a date, or <see cref="DateTime.MinValue"/> if the
        /// field is not type DateScalar.</returns>
        DateTime DateValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a vector value.
        /// </summary>
        /// <returns>Field value as a date array, or null is field is not
        /// type DateVec.</returns>
        DateTime[] DateVectorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as an error, or <see cref="FieldError.InvalidError"/>
        /// if the field is not type ErrorScalar.</returns>
        FieldError ErrorValue { get; }

        /// <summary>
        /// Retrieves value of this field instance, assuming it is a scalar value.
        /// </summary>
        /// <returns>Field value as an array of bytes, or null if the field
        /// is not type BlobScalar.</returns>
        byte[] BlobValue { get; }
    } // IField
}

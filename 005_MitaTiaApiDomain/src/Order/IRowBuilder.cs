using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// For converting a class into a MitaTia Row.
    /// </summary>
    public interface IRowBuilder
    {
        /// <summary>
        /// Set the value of a field
        /// </summary>
        /// <param name="fld">The field</param>
        void Set(Field fld);

        /// <summary>
        /// Set the value of a field
        /// </summary>
        /// <param name="id">The field ID</param>
        /// <param name="type">The field type</param>
        /// <param name="value">The value</param>
        void Set(string id, FieldType type, object value);

        /// <summary>
        /// Get a field
        /// </summary>
        /// <param name="id">The field ID</param>
        /// <param name="fld">Out: the field</param>
        void Get(string id, out Field fld);

        /// <summary>
        /// Get the row
        /// </summary>
        Row Row { get; }
    }
}

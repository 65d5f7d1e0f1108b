using System.Collections.Generic;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// Interface for a row in a data block.  Each row is a list of fields,
    /// with a given number and type of elements.
    /// </summary>
    public interface IRow : ICollection<IField>
    {
        /// <summary>
        /// Used to retrieve a field in a row.
        /// </summary>
        /// <param name="index">0-based index of element to retrieve.</param>
        /// <returns>A field object.  May not be null.</returns>
        new IField this[int index] { get; }

        /// <summary>
        /// Retrieves column data by public name.  For example, entering "tradePrice"
        /// will retrieve the field containing the last trade price for a symbol.
        /// 
        /// A list of public dynafield names in available in the MIMEDOR dynafield
        /// documentation.
        ///
        /// Not case sensitive.  Attempting to retrieve an unknown row
        /// will cause an exception.
        /// </summary>
        /// <param name="name">Public name.</param>
        /// <returns>A field, empty if the named field is not present in this row.</returns>
        new IField this[string name] { get; }

        /// <summary>
        /// Used to retrieve a field in a row.
        /// </summary>
        /// <param name="info">Dynafield information object to retrieve.</param>
        /// <returns>A field object.  May not be null.</returns>
        new IField this[FieldInformation info] { get; }
    } // IRow
}

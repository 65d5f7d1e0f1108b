using System;
using System.Collections.Generic;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// Interface for a collection of IRow's, each of which contains data in
    /// scalar or vector fields.
    /// </summary>
    public interface IDataBlock : ICollection<IRow>
    {
        /// <summary>
        /// Retrieves array of field info objects, describing the fields in this
        /// data block.
        /// </summary>
        /// <returns>Array of field info objects for this data block.</returns>
        FieldInformation[] GetFields();

        /// <summary>
        /// Hides the ICollection indexer so rows can be read by position.
        /// </summary>
        new IRow this[int index] { get; }
    } // IDataBlock
}

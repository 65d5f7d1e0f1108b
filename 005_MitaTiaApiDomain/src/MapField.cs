using System;

using MitaTia.Api.Data;

namespace MitaTia.Api.Domain
{
    /// <summary>
    /// Maps a record property to the field of that name in the field table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MapField : Attribute
    {
        private readonly string _fieldName;

        public MapField(string fieldName)
        {
            _fieldName = fieldName;
        }

        /// <summary>
        /// The FID of the field.
        /// </summary>
        public int ID
        {
            get { return FieldInformation.GetFieldInformation(_fieldName).ID; }
        }
    }
}

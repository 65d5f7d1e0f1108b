/*
 * Collects fields keyed by their FieldInformation and builds a Row from them on demand. Set
 * replaces any earlier field with the same id, and Get looks one up. Each read of Row first calls
 * the PrepareRow hook, so subclasses can add or overwrite fields just before the row is built.
 */
using System.Collections.Generic;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// Enables Rows to be built from fields.
    /// </summary>
    public class RowBuilder : IRowBuilder
    {
        Dictionary<FieldInformation, Field> _fields = new Dictionary<FieldInformation, Field>();

        public void Set(Field fld)
        {
            _fields[fld.FieldInfo] = fld;
        }

        public void Set(string id, FieldType type, object value)
        {
            FieldInformation fieldInfo = FieldInformation.GetFieldInformation(id);
            _fields[fieldInfo] = new Field(fieldInfo, type, value);
        }

        public void Get(string id, out Field fld)
        {
            FieldInformation fieldInfo = FieldInformation.GetFieldInformation(id);
            // fld is left at its default when the id has not been set.
            _fields.TryGetValue(fieldInfo, out fld);
        }

        protected virtual void PrepareRow()
        {
            // nop
        }

        public Row Row
        {
            get
            {
                PrepareRow();
                // Field order follows the dictionary's enumeration, not necessarily the order of
                // the Set calls.
                List<Field> fields = new List<Field>(_fields.Values);
                return new Row(fields.ToArray());
            }
        }
    }
}

/*
 * Maps rows of fields onto typed records. Each concrete record type gets a table of field helpers
 * keyed by field ID, built once from its properties and shared through a static cache. InitFrom,
 * SetField and GetField send each field either to its helper or to an overflow dictionary of
 * extras. ToRow reads both back, so fields with no matching property survive a round trip from row
 * to record to row. Repeated IDs within one row are kept out of the record and reported through
 * DuplicateFields only when they differ from the first occurrence.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using MitaTia.Api.Data;

namespace MitaTia.Api.Domain
{
    public class ExtensibleRecord
    {
        /// <summary>
        /// Every instance equals every other instance and hashes to 0.
        /// </summary>
        public class EmptyObject
        {
            public EmptyObject() { }
            public override bool Equals(object obj)
            {
                return obj is EmptyObject;
            }
            public override int GetHashCode()
            {
                return 0;
            }
        }

        /// <summary>
        /// Points at the cached table for this runtime type, so every instance of one type shares
        /// the same dictionary object.
        /// </summary>
        private Dictionary<int, ExtensibleRecordFieldHelper> _fieldHelpers;
        /// <summary>
        /// Keyed by the concrete runtime type, so each subclass gets its own helper table.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<int, ExtensibleRecordFieldHelper>> _fieldHelpersByType = new ConcurrentDictionary<Type, Dictionary<int, ExtensibleRecordFieldHelper>>();
        /// <summary>
        /// Holds fields whose ID has no helper, keyed by ID, so a later field with the same ID
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<int, Field> _extra = new Dictionary<int, Field>();
        private readonly List<IField> _duplicateFields = new List<IField>();

        public ExtensibleRecord()
        {
            InitFieldHelpers();
        }

        public ExtensibleRecord(IRow row)
        {
            InitFieldHelpers();
            this.InitFrom(row);
        }

        public IEnumerable<IField> DuplicateFields
        {
            get { return _duplicateFields; }
        }

        /// <summary>
        /// The first pass keeps the first field for each ID. For a row with IDs 5, 7, 5 where the
        /// second 5 differs, the first 5 and the 7 are applied and the second 5 lands in
        /// DuplicateFields; an identical repeat is silently dropped. Extras are cleared, but
        /// helper-backed properties are not reset, so a property absent from the row keeps its
        /// earlier value.
        /// </summary>
        public virtual void InitFrom(IRow row)
        {
            Dictionary<int, Field> fieldsByFid = new Dictionary<int, Field>();
            _duplicateFields.Clear();
            _extra.Clear();

            foreach (Field field in row)
            {
                if (fieldsByFid.ContainsKey(field.FieldInfo.ID))
                {
                    Field otherField;
                    if (fieldsByFid.TryGetValue(field.FieldInfo.ID, out otherField) && otherField != null)
                    {
                        if(otherField.Type != field.Type || !otherField.Equals(field))
                            _duplicateFields.Add(field);
                    }
                }
                else
                    fieldsByFid[field.FieldInfo.ID] = field;
            }

            foreach (Field field in fieldsByFid.Values)
            {
                ExtensibleRecordFieldHelper helper;
                if (_fieldHelpers.TryGetValue(field.FieldInfo.ID, out helper))
                    helper.Set(this, field);
                else
                    _extra[field.FieldInfo.ID] = field;
            }
        }

        /// <summary>
        /// Helper fields come first, in helper-table order, followed by the extras; a helper
        /// returning null contributes nothing.
        /// </summary>
        public Row ToRow()
        {
            var fields = new List<Field>();
            foreach (var hlp in _fieldHelpers.Values)
            {
                var field = hlp.Get(this);
                if (field != null)
                    fields.Add(field);
            }
            fields.AddRange(_extra.Values);
            return new Row(fields.ToArray());
        }

        /// <summary>
        /// Uses the same routing as InitFrom but has no duplicate tracking, so it simply
        /// overwrites.
        /// </summary>
        public void SetField(Field field)
        {
            ExtensibleRecordFieldHelper helper;
            if (_fieldHelpers.TryGetValue(field.FieldInfo.ID, out helper))
                helper.Set(this, field);
            else
                _extra[field.FieldInfo.ID] = field;
        }

        /// <summary>
        /// Returns null when neither a helper nor an extra has the ID, or when the helper itself
        /// yields null.
        /// </summary>
        public Field GetField(FieldInformation fi)
        {
            ExtensibleRecordFieldHelper helper;
            if (_fieldHelpers.TryGetValue(fi.ID, out helper))
            {
                return helper.Get(this);
            }
            else
            {
                Field field;
                if (_extra.TryGetValue(fi.ID, out field))
                    return field;
            }

            return null;
        }

        /// <summary>
        /// GetType gives the runtime subclass even inside the base constructor. Two instances built
        /// at the same moment may each build a table; TryAdd caches the first one, and the other
        /// instance keeps its own copy.
        /// </summary>
        private void InitFieldHelpers()
        {
            var t = GetType();
            if (_fieldHelpersByType.TryGetValue(t, out _fieldHelpers))
                return;

            _fieldHelpers = new Dictionary<int, ExtensibleRecordFieldHelper>();
            foreach (var pi in GetType().GetProperties())
            {
                var hlp = ExtensibleRecordFieldHelper.GetHelper(pi, t);
                if (hlp != null)
                {
                    SetupHelper(hlp);
                    _fieldHelpers[hlp.Id] = hlp;
                }
            }

            _fieldHelpersByType.TryAdd(t, _fieldHelpers);
        }

        /// <summary>
        /// Runs once per helper, only when a type's table is first built; instances that hit the
        /// cache skip it.
        /// </summary>
        protected virtual void SetupHelper(ExtensibleRecordFieldHelper hlp)
        {
            hlp.Setup();
        }

    }
}

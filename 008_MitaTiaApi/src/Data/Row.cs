/*
 * Keeps an ordered list of fields and looks them up by position, by name or by FieldInformation.
 * Name lookups go through a dictionary that is built on first use. Add, Clear and Remove mark that
 * dictionary stale, so the next name lookup rebuilds it from the list.
 */
using System.Collections.Generic;
using System.Linq;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Data
{
    public class Row : IRow
    {
        #region Private Data

        /// <summary>
        /// False means _nameToField does not match the current list and must be rebuilt before a
        /// name lookup.
        /// </summary>
        private bool _mapsSet;        
        private Dictionary<string, IField> _nameToField;
        #endregion

        #region Private Methods

        private void SetupMaps()
        {
            if (_mapsSet)
            {
                return;
            }

            _mapsSet = true;
            _nameToField = new Dictionary<string, IField>();
            // The Where filter runs while the dictionary fills, so a field is skipped once its
            // Name is already a key.
            foreach (IField fld in m_arFields.Where(fld => !_nameToField.ContainsKey(fld.Name)))
            {
                _nameToField[fld.FieldInfo.Name] = fld;
            }
        }

        #endregion

        #region IRow Members

        public IField this[int index]
        {
            get
            {
                // An index at or past Count returns null instead of throwing. A negative index
                // still reaches the list and throws.
                if (index >= m_arFields.Count)
                    return null;
                return m_arFields[index];
            }
        }

        public IField this[string name]
        {
            get
            {
                SetupMaps();
                IField val;
                return _nameToField.TryGetValue(name, out val) ? val : null;
            }
        }

        public IField this[FieldInformation info]
        {
            // Matches on the info's name only, not on its ID.
            get { return this[info.Name]; }
        }

        public int Count
        {
            get { return m_arFields.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_arFields.GetEnumerator();
        }
        #endregion

        #region Private Data

        private List<IField> m_arFields = new List<IField>();

        #endregion

        /// <summary>
        /// A null array throws, but null elements in the array are added as they are.
        /// </summary>
        public Row(params Field[] fields)
        {
            if (fields == null)
            {
                throw new ToolkitArgumentException("Passed nullptr array of fields into Row constructor.");
            }
            foreach (Field fld in fields)
            {
                this.Add(fld);
            }
        }

        #region ICollection<IField> Members

        public void Add(IField item)
        {
            m_arFields.Add(item);
            // Marks the name map stale so the next name lookup sees the new field.
            _mapsSet = false;
        }

        public void Clear()
        {
            m_arFields.Clear();
            _mapsSet = false;
        }

        public bool Contains(IField item)
        {
            return m_arFields.Contains(item);
        }

        public void CopyTo(IField[] array, int arrayIndex)
        {
            m_arFields.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IField item)
        {
            // Marks the map stale even when nothing is removed.
            _mapsSet = false;
            return m_arFields.Remove(item);
        }
        #endregion

        #region IEnumerable<IField> Members

        IEnumerator<IField> IEnumerable<IField>.GetEnumerator()
        {
            return m_arFields.GetEnumerator();
        }

        #endregion
    }
}

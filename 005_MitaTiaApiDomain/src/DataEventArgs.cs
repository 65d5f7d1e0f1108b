/*
 * Carries records built from server data, along with a response flag and the query string they
 * answer, to event handlers. Records come either from one ready-made record or by creating one T
 * per row of a data block and filling it through InitFrom. Handlers read them by index, by
 * enumeration or through Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MitaTia.Api.Data;

namespace MitaTia.Api.Domain
{
    public class DataEventArgs<T> : EventArgs, IEnumerable<T>
        where T : ExtensibleRecord, new()
    {
        private bool _response;
        private List<T> _recs = new List<T>();

        /// <summary>
        /// Stores rec exactly as passed, so Count is 1 even when rec is null.
        /// </summary>
        public DataEventArgs(T rec, bool response, string item = "")
        {
            _response = response;
            _recs.Add(rec);
            this.ItemQuery = item;
        }

        /// <summary>
        /// Records keep the block's row order, so index i matches the i-th row; an empty block
        /// gives Count 0.
        /// </summary>
        public DataEventArgs(IDataBlock block, bool response, string item = "")
        {
            _response = response;
            this.ItemQuery = item;

            foreach (IRow row in block)
            {
                var rec = new T();
                rec.InitFrom(row);
                _recs.Add(rec);
            }
        }

        public T this[int i]
        {
            get { return _recs[i]; }
        }

        public bool Response
        {
            get { return _response; }
        }

        public string ItemQuery { get; private set; }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return _recs.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _recs.GetEnumerator();
        }

        #endregion

        public int Count
        {
            get
            {
                return _recs.Count;
            }
        }
    }
}

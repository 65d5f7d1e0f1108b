/*
 * A fixed-size list view over an array of raw integers that all share one base code. Reads wrap
 * each integer in a new Price with that code, and writes store only the integer after checking
 * that the codes match. IntArray must be set before use, since Count, indexing, copying and
 * enumeration read m_array directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591
namespace MitaTia.Api.Data.Raw
{
    class PriceBuffer : IList<Price>
    {
        private int[] m_array;
        private ushort m_base;

        public ushort Base
        {
            get { return m_base; }
            set { m_base = value; }
        }

        public int[] IntArray
        {
            get { return m_array; }
            set { m_array = value; }
        }


        #region IList<Price> Members

        public int IndexOf(Price item)
        {
            // Matching compares raw integers within the buffer's code only, so a price of equal
            // value in another code is reported as -1.
            if (item.Base == m_base)
            {
                for (int i = 0; i < m_array.Length; i += 1)
                {
                    if (item.Int == m_array[i])
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public void Insert(int index, Price item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void RemoveAt(int index)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Price this[int index]
        {
            get
            {
                // The Price constructor validates m_base, so an invalid buffer code throws here on
                // read rather than when it is set.
                return new Price(m_array[index], m_base);
            }
            set
            {
                if (m_base != value.Base)
                {
                    throw new ApplicationException("Base code of item must match base code of buffer");
                }
                // Only the upper bound is checked here; a negative index is left to the array
                // access.
                if (index >= m_array.Length)
                {
                    throw new IndexOutOfRangeException();
                }
                m_array[index] = value.Int;
            }
        }

        #endregion

        #region ICollection<Price> Members

        public void Add(Price item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Clear()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool Contains(Price item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void CopyTo(Price[] array, int arrayIndex)
        {
            // Copies from the start of the buffer and stops when either the buffer or the space
            // after arrayIndex runs out; 5 values into a 3-slot tail copy the first 3.
            for (int i = 0; i < Math.Min(array.Length - arrayIndex, m_array.Length); i += 1)
            {
                array[arrayIndex + i] = new Price(m_array[i], m_base);
            }
        }

        public int Count
        {
            get { return m_array.Length; }
        }

        public bool IsReadOnly
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public bool Remove(Price item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IEnumerable<Price> Members

        public IEnumerator<Price> GetEnumerator()
        {
            // Each element yields a newly built Price carrying the buffer's current code.
            foreach (int val in m_array)
            {
                yield return new Price(val, m_base);
            }
            yield break;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (int val in m_array)
            {
                yield return new Price(val, m_base);
            }
            yield break;
        }

        #endregion
    }
}
#pragma warning restore 1591

/*
 * Keeps the queries attached to one connection, without duplicates and in insertion order.
 * Connection.Dispatch walks SafeList, so a query can detach itself while a message is being
 * delivered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MitaTia.Api.Communication
{
    internal class QueryList : IEnumerable<Query>
    {
        IList<Query> m_list;
        public int Count
        {
            get
            {
                return m_list.Count;
            }
        }

        public Query this[int index]
        {
            get
            {
                return m_list[index];
            }
        }
        public QueryList()
        {
            m_list = new List<Query>();
        }

        /// <summary>
        /// Adds a query to the list unless it is already present.
        /// </summary>
        /// <param name="newQuery"></param>
        public void Add(Query newQuery)
        {
            // A repeated add is ignored, so attaching the same query twice still leaves a single
            // entry and a single delivery per message.
            if (m_list.Contains(newQuery))
                return;
            m_list.Add(newQuery);
        }

        /// <summary>
        /// Removes a query from the list
        /// </summary>
        /// <param name="rem"></param>
        public void Remove(Query rem)
        {
            // Removing a query that is not in the list does nothing.
            m_list.Remove(rem);
        }

        #region IEnumerable Members

        IEnumerator<Query> IEnumerable<Query>.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
        #endregion

        public IEnumerable<Query> SafeList
        {
            get
            {
                // Returns a fresh copy, so callers can iterate while entries are added or removed;
                // the copy does not reflect those later changes.
                return new List<Query>(m_list);
            }
        }
    }
}

/*
 * Event data that carries an item string and an integer status, both set once in the constructor
 * and exposed read-only through Item and Status.
 */
using System;
using MitaTia.Api.Data.Raw;

namespace MitaTia.Api.Communication
{
    public class AckEventArgs : EventArgs
    {
        private string m_pstnItem;
        private int m_nStatus;

        public AckEventArgs(string item, int status)
        {
            m_pstnItem = item;
            m_nStatus = status;
        }

        public string Item
        {
            get
            {
                return m_pstnItem;
            }
        }
        public int Status
        {
            get
            {
                return m_nStatus;
            }
        }
    }
}

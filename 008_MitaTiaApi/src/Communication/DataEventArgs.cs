/*
 * Carries one delivered data item to event handlers: the item name, its format, the payload as
 * RawData, and whether more pages of the same response follow. Every value is set once in the
 * constructor.
 */
using System;

using MitaTia.Api.Data;

namespace MitaTia.Api.Communication
{
    public class DataEventArgs : EventArgs
    {
        private string m_pstnItem;
        private string m_pstnFormat;
        private RawData m_pData;

        public DataEventArgs(string item, string format, RawData data, bool notLastPage=false)
        {
            m_pstnItem = item;
            m_pstnFormat = format;
            m_pData = data;
            // Defaults to false, so callers that never page get an args object that reads as the
            // final page.
            NotLastPage = notLastPage;
        }

        public string Item
        {
            get
            {
                return m_pstnItem;
            }
        }

        public string Format
        {
            get
            {
                return m_pstnFormat;
            }
        }

        public RawData Data
        {
            get
            {
                return m_pData;
            }
        }

        public bool NotLastPage { get; private set; }
    }
}

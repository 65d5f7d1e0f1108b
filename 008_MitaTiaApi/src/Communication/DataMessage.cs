/*
 * Holds one incoming data payload as a TalipcMessage of type Data, along with its item, format,
 * response flag and paging flag.
 */
using System;

namespace MitaTia.Api.Communication
{
    internal class DataMessage : TalipcMessage
    {
        public bool Response = false;
        public string Item = null;
        public string Format = null;
        public byte[] Data = null;
        public UInt32 DataLen = 0;
        public bool NotLastPage = false;

        public DataMessage(bool bResponse, string pstnItem, string pstnFormat, byte[] pData, UInt32 dwLen, bool notLastPage = false)
        {
            this.Response = bResponse;
            this.Item = pstnItem;
            this.Format = pstnFormat;

            if (pData != null)
            {
                // Copies the caller's buffer, so later reuse of that buffer does not change this
                // message. DataLen comes from dwLen, not from the array length. When pData is
                // null, Data stays null and DataLen stays 0.
                this.Data = (byte[])pData.Clone();
                this.DataLen = dwLen;
            }
            this.NotLastPage = notLastPage;
        }

        public override MessageType GetMsgType()
        {
            return MessageType.Data;
        }
    }
}

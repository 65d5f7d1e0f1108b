/*
 * Carries the signed status and item of an acknowledgement that is neither an init nor an execute
 * ack, typed as MessageType.OtherAck.
 */
using System;

namespace MitaTia.Api.Communication
{
    public class OtherAckMessage : TalipcMessage
    {
        public OtherAckMessage(Int32 nStatus, string pstnItem)
        {
            Status = nStatus;
            Item = pstnItem;
        }

        public override MessageType GetMsgType()
        {
            return MessageType.OtherAck;
        }

        public Int32 Status { get; set; }

        public string Item { get; set; }
    }
}

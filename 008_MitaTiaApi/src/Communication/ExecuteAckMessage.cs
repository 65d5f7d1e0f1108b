/*
 * Holds the status and execute string carried by an execute acknowledgement, typed as
 * MessageType.ExecuteAck.
 */
using System;

namespace MitaTia.Api.Communication
{
    public class ExecuteAckMessage : TalipcMessage
    {
        public ExecuteAckMessage(Int32 nStatus, string pstnExecute)
        {
            Status = nStatus;
            Execute = pstnExecute;
        }

        public override TalipcMessage.MessageType GetMsgType()
        {
            return MessageType.ExecuteAck;
        }

        /// <summary>
        /// Signed, unlike the UInt32 status that Query.SendExecuteAck sends.
        /// </summary>
        public Int32 Status { get; set; }

        public string Execute { get; set; }
    }
}

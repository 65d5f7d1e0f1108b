/*
 * Reports whether connection setup succeeded; Query treats a false Result as a failed connect and
 * detaches the query.
 */
namespace MitaTia.Api.Communication
{
    public class InitAckMessage : TalipcMessage
    {
        public InitAckMessage(bool bResult)
        {
            Result = bResult;
        }

        public override TalipcMessage.MessageType GetMsgType()
        {
            return MessageType.InitAck;
        }

        public bool Result { get; set; }
    }
}

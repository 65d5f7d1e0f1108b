/*
 * Base for messages passed from a connection to its queries; GetMsgType decides which branch of
 * Query handles each message.
 */
namespace MitaTia.Api.Communication
{
    public abstract class TalipcMessage
    {
        public enum MessageType
        {
            InitAck,
            OtherAck,
            ExecuteAck,
            Data,
            Terminate,
            Execute
        }

        public abstract MessageType GetMsgType();
    }
}

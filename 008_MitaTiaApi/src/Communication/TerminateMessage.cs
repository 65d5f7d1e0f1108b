/*
 * Signals the end of a conversation; it carries nothing beyond its Terminate type.
 */
namespace MitaTia.Api.Communication
{
    internal class TerminateMessage : TalipcMessage
    {
        public override TalipcMessage.MessageType GetMsgType()
        {
            return MessageType.Terminate;
        }
    }
}

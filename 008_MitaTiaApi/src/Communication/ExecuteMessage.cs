/*
 * Carries an execute command string as a TalipcMessage of type Execute; unlike ExecuteEventArgs,
 * the command remains settable.
 */
namespace MitaTia.Api.Communication
{
    public class ExecuteMessage : TalipcMessage
    {
        public ExecuteMessage(string command)
        {
            Command = command;
        }

        public override MessageType GetMsgType()
        {
            return MessageType.Execute;
        }

        public string Command { get; set; }
    }
}

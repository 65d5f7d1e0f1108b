namespace Beltafen.Desktop.Integration.Common
{
    /// <summary>
    /// MessageInfo class to be exposed and passed across processes
    /// </summary>
    public class MessageInfo
    {
        /// <summary>
        /// Command name is used to choose the command to be executed
        /// </summary>
        public string Command;

        /// <summary>
        /// Message field to pass data for the specific command
        /// </summary>
        public string Message;
    }
}

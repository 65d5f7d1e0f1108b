/*
 * Passes one execute command string to event handlers; the command is fixed at construction.
 */
using System;

namespace MitaTia.Api.Communication
{
    public class ExecuteEventArgs : EventArgs
    {
        public ExecuteEventArgs(string command)
        {
            Command = command;
        }

        public string Command { get; private set; }
    }
}

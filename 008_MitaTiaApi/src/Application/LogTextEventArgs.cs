using System;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// One log line, as raised by MessageAppEx.OnLog.
    /// </summary>
    public class LogTextEventArgs : EventArgs
    {
        public LogTextEventArgs(Severity sev, string text)
        {
            Severity = sev;
            Text = text;
        }

        public Severity Severity { get; private set; }

        public string Text { get; private set; }
    }
}

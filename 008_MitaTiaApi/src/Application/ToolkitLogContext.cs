using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// The default log: each entry is written at once to "&lt;application&gt;.log" in the MitaTia
    /// binary folder. The file is opened for shared writing, so peers can log to the same file.
    /// </summary>
    public class ToolkitLogContext : IToolkitLog
    {
        private readonly string _path;
        private StreamWriter _writer;
        private readonly object _lock = new object();

        public ToolkitLogContext()
            : this(null)
        {
        }

        protected ToolkitLogContext(string appName)
        {
            if (string.IsNullOrEmpty(appName))
            {
                Assembly main = ToolkitApp.MainAssembly ?? Assembly.GetEntryAssembly();
                appName = main != null ? main.GetName().Name : "MitaTia.Api";
            }
            _path = Path.Combine(ConfigSection.GetMimedorBinaryDir(), appName + ".log");
        }

        public virtual void Log(Severity sev, string fmt, params object[] args)
        {
            Write(Format(sev, fmt, args));
        }

        /// <summary>
        /// One line: local time, severity, thread id, then the message.
        /// </summary>
        protected static string Format(Severity sev, string fmt, object[] args)
        {
            string text = args == null || args.Length == 0 ? fmt : string.Format(fmt, args);
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-8} [{2}] {3}", DateTime.Now, sev, Thread.CurrentThread.ManagedThreadId, text);
        }

        protected void Write(string line)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    _writer = new StreamWriter(new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                    _writer.AutoFlush = true;
                }
                _writer.WriteLine(line);
            }
        }

        public virtual bool Shutdown(int timeout)
        {
            return true;
        }

        public virtual void Dispose()
        {
            lock (_lock)
            {
                if (_writer != null)
                {
                    _writer.Dispose();
                    _writer = null;
                }
            }
        }
    }
}

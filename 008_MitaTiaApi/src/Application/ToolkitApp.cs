using System;
using System.Reflection;

using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Perms;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// Base of every toolkit application. The last application created is the live one, TheApp,
    /// until it is disposed.
    /// </summary>
    public abstract class ToolkitApp : IDisposable
    {
        /// <summary>
        /// Server connection state reported by the client adapter's CONNECTION info block.
        /// </summary>
        internal static bool _serverCon = false;

        /// <summary>
        /// The assembly the application names itself after in the log, when it is not the entry
        /// assembly (a plug-in).
        /// </summary>
        internal static Assembly MainAssembly;

        private bool _disposed = false;

        public static ToolkitApp TheApp { get; private set; }

        protected ToolkitApp()
        {
            TheApp = this;
        }

        protected ToolkitApp(string username, string domain, string password)
            : this()
        {
            ToolkitPerms.Start(username, domain, password);
        }

        protected ToolkitApp(Assembly mainAssembly)
            : this()
        {
            MainAssembly = mainAssembly;
        }

        protected ToolkitApp(Assembly mainAssembly, string username, string domain, string password)
            : this(username, domain, password)
        {
            MainAssembly = mainAssembly;
        }

        internal abstract Connection GetConnection(string machine, string service, string topic);

        public abstract AsyncQuery GetAsyncQuery(string machine, string service, string topic, IAsyncThreading threadModel = null);

        public ConfigSection GetConfigSection(string section)
        {
            return new ConfigSection(section);
        }

        public bool Disposed
        {
            get { return _disposed; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;
            if (disposing)
            {
                if (TheApp == this)
                {
                    TheApp = null;
                    ToolkitPerms.Stop();
                }
                MessageAppEx.Shutdown();
            }
        }
    }
}

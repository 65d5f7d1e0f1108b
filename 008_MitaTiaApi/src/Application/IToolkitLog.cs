namespace MitaTia.Api.Application
{
    /// <summary>
    /// Log target used by the toolkit logging helpers.
    /// </summary>
    public interface IToolkitLog
    {
        /// <summary>
        /// fmt and args follow string.Format rules.
        /// </summary>
        void Log(Severity sev, string fmt, params object[] args);
        bool Shutdown(int timeout);
        void Dispose();
    }
}

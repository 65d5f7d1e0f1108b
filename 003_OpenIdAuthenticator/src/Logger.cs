/*
 * Appends timestamped diagnostic lines to one log file whose folder is resolved once: TALDIR\Data
 * when that environment variable is set and not blank, otherwise OpenIdAuthenticator under
 * LocalApplicationData. A shared lock serializes writes, and every failure is swallowed so callers
 * never see an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenIdAuthenticator
{
    [ComVisible(false)]
    public class Logger
    {
        static readonly object _logLock = new object();
        /// <summary>
        /// Computed on the first Log call and then cached, so a later change to TALDIR is not
        /// picked up by this process.
        /// </summary>
        private static readonly Lazy<string> _logDirectory = new Lazy<string>(() =>
        {
            try
            {
                // If reading the variable throws, the catch below falls through to the
                // LocalApplicationData default.
                string taldir = System.Environment.GetEnvironmentVariable("TALDIR");
                if (!string.IsNullOrWhiteSpace(taldir))
                {
                    return System.IO.Path.Combine(taldir, "Data");
                }
            }
            catch
            {
            }
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "OpenIdAuthenticator");
        });

        /// <summary>
        /// Writes a diagnostic line to OpenIdAuthenticator.log in the log directory.
        /// Logging is best-effort: any failure is swallowed.
        /// </summary>
        public static void Log(string message)
        {
            try
            {
                lock (_logLock)
                {
                    string logDir = ResolveLogDirectory();
                    // Runs on every call and does nothing when the folder already exists.
                    System.IO.Directory.CreateDirectory(logDir);
                    string logPath = System.IO.Path.Combine(logDir, "OpenIdAuthenticator.log");
                    // Local time to the second.
                    string line = $"[{System.DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}";
                    System.IO.File.AppendAllText(logPath, line + Environment.NewLine);
                }
            }
            catch
            {
                // Never let logging affect the auth flow.
            }
        }

        private static string ResolveLogDirectory()
        {
            return _logDirectory.Value;
        }
    }
}

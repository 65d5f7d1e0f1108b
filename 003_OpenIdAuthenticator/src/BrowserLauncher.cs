using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Management;

namespace OpenIdAuthenticator
{
    /// <summary>
    /// Launches the auth URL in a browser window so the user can sign in there:
    /// preferably a Chromium "app mode" window with a dedicated profile, otherwise
    /// the default browser, and finally the OS shell handler for the URL.
    /// </summary>
    internal static class BrowserLauncher
    {
        public static string LaunchAuthWindow(string url)
        {
            // Null means the default browser could not be resolved; the later checks treat that
            // like "no preference".
            string defaultBrowser = GetDefaultBrowserExecutable();

            // Prefer launching the auth window as a Chromium "app mode" window
            // (--app=URL --window-size=W,H) when the default browser is Chromium-based:
            // app mode removes tabs/URL bar/menus and applies the requested size.
            if (defaultBrowser != null && IsChromiumExecutable(defaultBrowser))
            {
                Logger.Log("Default browser is Chromium-based: " + defaultBrowser);
                // A null result means app mode failed, so control falls through to the
                // installed-browser search below.
                string launchedProfileDir = LaunchChromiumAppMode(defaultBrowser, url);
                if (launchedProfileDir != null)
                {
                    return launchedProfileDir;
                }
            }

            // A Chromium default whose app-mode launch failed skips this branch and goes straight
            // to the installed-Chromium search.
            if (defaultBrowser != null && !IsChromiumExecutable(defaultBrowser))
            {
                // Default browser is not Chromium-based (Firefox, etc.) -- use it
                // as-is rather than forcing a different browser on the user.
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = defaultBrowser,
                        Arguments = "\"" + EscapeArgument(url) + "\"",
                        UseShellExecute = false
                    });
                    Logger.Log("Launched auth window in default (non-Chromium) browser: " + defaultBrowser);
                    // Null tells the caller there is no profile marker, so session checks will
                    // report the window as alive and close requests will do nothing.
                    return null;
                }
                catch (Exception ex)
                {
                    Logger.Log("Default-browser launch failed (" + ex.Message + "); trying installed Chromium browser");
                }
            }

            // Fall back to the first installed Chromium-based browser (Edge, then Chrome)
            // so the user gets the app-mode window; use the generic OS default last.
            string chromiumBrowser = FindChromiumBrowser();
            if (chromiumBrowser != null)
            {
                // This may retry the same executable that already failed above if the default
                // browser is one of the probed paths.
                string launchedProfileDir = LaunchChromiumAppMode(chromiumBrowser, url);
                if (launchedProfileDir != null)
                {
                    return launchedProfileDir;
                }
            }

            // Last resort: shell-execute the URL with the OS handler; an exception here is not
            // caught and reaches the caller.
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
            return null;
        }

        /// <summary>
        /// Launches the auth window in Chromium app mode with a profile folder
        /// private to this authenticator, at the size of the login page.
        ///
        /// --disable-features=msImplicitSignin,... together with the first-run,
        /// sync and restore-bubble switches keeps the login window fully manual,
        /// so the user runs the provider's login flow themselves in a clean,
        /// separate window.
        /// </summary>
        /// <returns>The profile directory the window was launched with, or null if
        /// no Chromium app-mode window could be launched.</returns>
        private static string LaunchChromiumAppMode(string chromiumExe, string url)
        {
            // Every launch reuses the same profile folder, so cookies and window bounds persist
            // between sign-ins.
            string profileDir = GetSsoProfileDir();
            try
            {
                // The window size comes from LoginCompletePage so the sign-in window and the
                // completion page agree on 420x400.
                string args = "--app=\"" + EscapeArgument(url) + "\""
                    + " --window-size=" + LoginCompletePage.WindowWidth + "," + LoginCompletePage.WindowHeight
                    + " --new-window --no-first-run --no-default-browser-check --disable-sync"
                    + " --disable-features=msImplicitSignin,msEdgeIdentityAutoSignIn,EdgeAutoImportOnFirstRun"
                    + " --disable-session-crashed-bubble --hide-crash-restore-bubble"
                    + " --user-data-dir=\"" + profileDir + "\"";
                
                Process.Start(new ProcessStartInfo
                {
                    FileName = chromiumExe,
                    Arguments = args,
                    UseShellExecute = false
                });
                Logger.Log("Launched auth window in app mode: " + chromiumExe + " (profile: " + profileDir + ")");
                // The profile directory doubles as the session marker passed to
                // IsBrowserSessionAlive and CloseBrowserSession.
                return profileDir;
            }
            catch (Exception ex)
            {
                Logger.Log("App-mode launch failed for '" + chromiumExe + "' (" + ex.Message + ")");
                return null;
            }
        }

        /// <summary>
        /// Keeps a URL inside one quoted command-line argument.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Percent-encoding the quote keeps it from ending the quoted argument early; null
            // becomes an empty string.
            return value == null ? string.Empty : value.Replace("\"", "%22");
        }

        /// <summary>
        /// Whether some browser process is still running with this SSO profile directory on its command
        /// line -- i.e. the auth window is still open.
        /// </summary>
        public static bool IsBrowserSessionAlive(string sessionMarker)
        {
            if (string.IsNullOrEmpty(sessionMarker))
            {
                // With no marker the window cannot be identified, so it is reported as open rather
                // than closed.
                return true; // no marker to check against; don't false-trigger.
            }

            try
            {
                // Only these five executable names are searched; a browser process with any other
                // name is never seen as the auth window.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT CommandLine FROM Win32_Process WHERE Name = 'msedge.exe' OR Name = 'chrome.exe' OR Name = 'brave.exe' OR Name = 'vivaldi.exe' OR Name = 'chromium.exe'"))
                {
                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        foreach (ManagementObject process in results)
                        {
                            try
                            {
                                string commandLine = process["CommandLine"] as string;
                                // CommandLine can be null for processes the current user cannot
                                // inspect; such processes are treated as not matching.
                                if (!string.IsNullOrEmpty(commandLine)
                                    && commandLine.IndexOf(sessionMarker, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    return true;
                                }
                            }
                            finally
                            {
                                process.Dispose();
                            }
                        }
                    }
                }
                // Reached only when the query succeeded and no process carried the marker.
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log("Browser session check failed (" + ex.Message + "); assuming still open");
                // Errors also count as "still open", so a failing WMI query never ends the session
                // early.
                return true; // can't tell; don't false-trigger.
            }
        }

        /// <summary>
        /// Terminates browser processes whose command line contains the given SSO profile
        /// directory, i.e. the browser window launched for this authenticator's sign-in.
        /// </summary>
        public static void CloseBrowserSession(string sessionMarker)
        {
            if (string.IsNullOrEmpty(sessionMarker))
            {
                return;
            }

            try
            {
                // ProcessId is selected as well because matching processes are killed by PID.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT ProcessId, CommandLine FROM Win32_Process WHERE Name = 'msedge.exe' OR Name = 'chrome.exe' OR Name = 'brave.exe' OR Name = 'vivaldi.exe' OR Name = 'chromium.exe'"))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    foreach (ManagementObject process in results)
                    {
                        try
                        {
                            string commandLine = process["CommandLine"] as string;
                            if (string.IsNullOrEmpty(commandLine)
                                || commandLine.IndexOf(sessionMarker, StringComparison.OrdinalIgnoreCase) < 0)
                            {
                                continue;
                            }

                            int pid = Convert.ToInt32(process["ProcessId"]);
                            try
                            {
                                // The process may have exited since the query; GetProcessById then
                                // throws and is logged without stopping the loop.
                                using (Process browser = Process.GetProcessById(pid))
                                {
                                    browser.Kill();
                                    Logger.Log($"Closed SSO browser process (PID {pid})");
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Log($"Could not kill SSO browser process (PID {pid}): {ex.Message}");
                            }
                        }
                        finally
                        {
                            // Each WMI object is disposed whether it matched, was skipped or
                            // failed.
                            process.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Closing SSO browser session failed (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Dedicated SSO user-data directory under the user's LocalApplicationData.
        /// </summary>
        private static string GetSsoProfileDir()
        {
            string dir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "OpenIdAuthenticator",
                "SsoProfile");
            try
            {
                // Creating the folder is best-effort; the path is returned either way.
                Directory.CreateDirectory(dir);
            }
            catch (Exception ex)
            {
                // Failure is only logged because the browser creates the user-data directory
                // itself on launch.
                Logger.Log("Could not create SSO profile dir '" + dir + "' (" + ex.Message + "); Chromium will create it on launch");
            }
            return dir;
        }

        private static readonly string[] ChromiumExeNames =
        {
            "msedge.exe",
            "chrome.exe",
            "brave.exe",
            "vivaldi.exe",
            "chromium.exe"
        };

        private static bool IsChromiumExecutable(string exePath)
        {
            if (string.IsNullOrEmpty(exePath))
            {
                return false;
            }
            string fileName = Path.GetFileName(exePath);
            foreach (string candidate in ChromiumExeNames)
            {
                // Only the file name is compared, so any path ending in one of these names counts
                // as Chromium.
                if (string.Equals(candidate, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the OS-default handler for https from the user's registry:
        /// HKCU UserChoice ProgId -> HKCR ProgId/shell/open/command. Returns null
        /// if any piece is missing or the exe doesn't exist on disk.
        /// </summary>
        private static string GetDefaultBrowserExecutable()
        {
            try
            {
                string progId = null;
                // The per-user https UserChoice decides the default; with no UserChoice key the
                // method returns null.
                using (RegistryKey userChoice = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\https\UserChoice"))
                {
                    if (userChoice != null)
                    {
                        progId = userChoice.GetValue("ProgId") as string;
                    }
                }

                if (string.IsNullOrEmpty(progId))
                {
                    return null;
                }

                string openCommand = null;
                using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command"))
                {
                    if (command != null)
                    {
                        // GetValue(null) reads the key's default value, which holds the open
                        // command line.
                        openCommand = command.GetValue(null) as string;
                    }
                }

                if (string.IsNullOrEmpty(openCommand))
                {
                    return null;
                }

                string exePath = ExtractExecutablePath(openCommand);
                // The path must exist on disk, so an unexpanded or malformed command also gives
                // null.
                if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                {
                    return exePath;
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log("Could not resolve default browser (" + ex.Message + ")");
                return null;
            }
        }

        /// <summary>
        /// Handles both quoted ("C:\Program Files\...\msedge.exe" -- "%1") and
        /// bare (C:\app.exe -- "%1") registry command forms.
        /// </summary>
        private static string ExtractExecutablePath(string command)
        {
            command = command.Trim();
            if (command.StartsWith("\""))
            {
                int closing = command.IndexOf('"', 1);
                // An empty quoted pair ("" at the start) has closing at 1 and falls through to the
                // space split.
                if (closing > 1)
                {
                    return command.Substring(1, closing - 1);
                }
            }

            // For a bare command, e.g. C:\app.exe -- "%1", the text before the first space,
            // C:\app.exe, is returned; a bare path containing spaces is cut short.
            int spaceIdx = command.IndexOf(' ');
            if (spaceIdx > 0)
            {
                return command.Substring(0, spaceIdx);
            }
            return command;
        }

        private static string FindChromiumBrowser()
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Checked in order, Edge first, then Chrome; the first existing file wins.
            string[] candidates =
            {
                Path.Combine(programFilesX86, @"Microsoft\Edge\Application\msedge.exe"),
                Path.Combine(programFiles, @"Microsoft\Edge\Application\msedge.exe"),
                Path.Combine(programFiles, @"Google\Chrome\Application\chrome.exe"),
                Path.Combine(programFilesX86, @"Google\Chrome\Application\chrome.exe"),
                Path.Combine(localAppData, @"Google\Chrome\Application\chrome.exe")
            };

            foreach (string candidate in candidates)
            {
                if (!string.IsNullOrEmpty(candidate) && File.Exists(candidate))
                {
                    return candidate;
                }
            }

            return null;
        }
    }
}

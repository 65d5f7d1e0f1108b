using System;
using System.IO;
using OpenIdAuthenticator;

namespace OpenIdExample
{
    /// <summary>
    /// Does what the missing authenticator class would do with the library, short of opening a
    /// browser: writes the "Login complete" page, asks whether a sign-in window is still open and
    /// logs to OpenIdAuthenticator.log (in %TALDIR%\Data when TALDIR is set).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string page = Path.Combine(Path.GetTempPath(), "LoginComplete.html");
            File.WriteAllText(page, LoginCompletePage.Html);
            Console.WriteLine("Login page: " + page + " (" + LoginCompletePage.WindowWidth + "x" + LoginCompletePage.WindowHeight + ")");
            Console.WriteLine("Logo: " + BrandLogo.DataUri.Substring(0, 40) + "...");

            string marker = Path.Combine(Path.GetTempPath(), "SsoProfile");
            Console.WriteLine("Sign-in window open: " + BrowserLauncher.IsBrowserSessionAlive(marker));

            Logger.Log("OpenIdExample ran");
            string taldir = Environment.GetEnvironmentVariable("TALDIR");
            string log = string.IsNullOrWhiteSpace(taldir)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OpenIdAuthenticator", "OpenIdAuthenticator.log")
                : Path.Combine(taldir, "Data", "OpenIdAuthenticator.log");
            Console.WriteLine("Log " + log + ":");
            Console.Write(File.ReadAllText(log));
        }
    }
}

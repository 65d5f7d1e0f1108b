/*
 * Checks two things in the authenticator. Logger must write its file under the Data folder of the
 * directory named by TALDIR. The login-complete page must embed the brand logo's data URI as a CSS
 * background, along with its window size.
 */
using System;
using System.IO;
using OpenIdAuthenticator;
using Xunit;

namespace Tests.OpenId
{
    public class OpenIdTests
    {
        [Fact]
        public void LoggerWritesUnderTaldirData()
        {
            // The log folder is resolved once per process, on the first Log call.
            string taldir = Path.Combine(Path.GetTempPath(), "taldir_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALDIR", taldir);

            Logger.Log("hello from the test");

            string log = File.ReadAllText(Path.Combine(taldir, "Data", "OpenIdAuthenticator.log"));
            // The logged text follows a closing bracket on its line.
            Assert.Contains("] hello from the test", log);
        }

        [Fact]
        public void LoginCompletePageCarriesTheLogoDataUri()
        {
            string html = LoginCompletePage.Html;

            Assert.StartsWith("data:image/jpeg;base64,/9j/", BrandLogo.DataUri);
            Assert.Contains("background-image: url(\"" + BrandLogo.DataUri + "\");", html);
            Assert.Contains("var w = 420, h = 400;", html);
        }
    }
}

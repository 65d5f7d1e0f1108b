/*
 * Checks two setup pieces on their own. Creating the client adapter application must fail with a
 * permissions exception once TestPerms.Refuse has run. ConfigSection must read and edit one named
 * section of an INI file in place, leaving the rest of the file readable.
 */
using System.IO;
using MitaTia.Api.Application;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Exceptions;
using Xunit;

namespace Program.Tests.Core
{
    public class PermsAndConfigTests
    {
        [Fact]
        public void TheClientAdapterAppIsRefusedWithoutThePermissionClient()
        {
            TestPerms.Refuse();
            Assert.Throws<ToolkitPermsException>(() => new ClientAdapterToolkitApp());
        }

        [Fact]
        public void ConfigSectionReadsAndWritesItsOwnSectionOfAnIniFile()
        {
            // A random name in the temp folder keeps separate runs from sharing a file, and the
            // finally block removes it.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            File.WriteAllLines(file, new[] { "[Other]", "Key=other", "", "[ApiTestSettings]", "DEFAULT_SYMBOL1 = IBM", "[Last]", "X=1" });
            try
            {
                // Section and key names match regardless of case, and the spaces around the equals
                // sign are not part of the value, so the lowercase lookup still returns the stored
                // symbol while a missing key returns the default.
                var cs = new ConfigSection("apitestsettings", file);
                Assert.Equal("IBM", cs.GetValue("default_symbol1", "AAL"));
                Assert.Equal("AAL", cs.GetValue("DEFAULT_SYMBOL2", "AAL"));

                // Each check below opens a fresh ConfigSection, so the values must have reached
                // the file. A key or section not yet present is added, and the neighbouring
                // sections keep their entries.
                cs.SetValue("DEFAULT_SYMBOL1", "MSFT");
                cs.SetValue("DEFAULT_ROUTE1", "DEMO");
                new ConfigSection("New", file).SetValue("A", "b");

                Assert.Equal("MSFT", new ConfigSection("ApiTestSettings", file).GetValue("DEFAULT_SYMBOL1", null));
                Assert.Equal("DEMO", new ConfigSection("ApiTestSettings", file).GetValue("DEFAULT_ROUTE1", null));
                Assert.Equal("other", new ConfigSection("Other", file).GetValue("Key", null));
                Assert.Equal("1", new ConfigSection("Last", file).GetValue("X", null));
                Assert.Equal("b", new ConfigSection("New", file).GetValue("A", null));
                Assert.Null(new ConfigSection("Missing", file).GetValue("A", null));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

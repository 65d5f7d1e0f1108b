/*
 * Checks the YPerms wrappers without a live server: Client.State is Uninitialized when no client
 * instance exists. A UserProxy built over a zeroed native struct returns access denied from Login2
 * and stays Uninitialized.
 */
using RalneLin.YPerms;
using Xunit;

namespace Program.Tests.YPerms
{
    public unsafe class YPermsTests
    {
        [Fact]
        public void StateWithoutClientInstanceIsUninitialized()
        {
            Assert.Equal(YPermsState.Uninitialized, Client.State());
        }

        [Fact]
        public void UserProxyLoginReportsTheServersFailure()
        {
            CUserProxy native = default(CUserProxy);
            using (UserProxy proxy = new UserProxy(&native))
            {
                Assert.Equal(YPermsFailure.YPERM_ACCESS_DENIED, proxy.Login2("user", "DOMAIN", "password"));
                Assert.Equal(UserState.Uninitialized, proxy.State);
            }
        }
    }
}

using System.Collections.Generic;
using System.Reflection;
using MitaTia.Api.Perms;
using Xunit;

// The permission state is process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Sets ToolkitPerms' state from the test itself: a signed-in user holding the given values, or
    /// no sign-in at all. Nothing outside the tests does this.
    /// </summary>
    static class TestPerms
    {
        static void Set(string name, object value)
        {
            typeof(ToolkitPerms).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        public static void Grant(params string[] modules)
        {
            var prop = new Dictionary<string, List<string>>();
            foreach (string m in modules)
                prop[m] = new List<string> { "YES" };
            Set("_prop", prop);
            Set("_attempted", true);
            Set("_loggedIn", true);
        }

        public static void GrantAll()
        {
            Grant("CA", "TRADING", "TALIPC", "TALIPCSERVER");
        }

        public static void Refuse()
        {
            Set("_prop", null);
            Set("_attempted", false);
            Set("_loggedIn", false);
        }
    }
}

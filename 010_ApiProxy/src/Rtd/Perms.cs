/*
 * Both permission checks return true, whatever the caller or context.
 */
namespace ApiProxy.Rtd
{
    public static class Perms
    {
        public static bool IsLoggedIn()
        {
            return true;
        }

        public static bool IsPermedForExcel()
        {
            return true;
        }
    }
}

using System;
using RalneLin.YPerms;

namespace YPermsExample
{
    /// <summary>
    /// Reads the client state and signs a user in through a UserProxy, as a server program would,
    /// and prints what the permission library answers.
    /// </summary>
    internal static unsafe class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Client.State(): " + Client.State());

            // The server program hands each user's native proxy to a UserProxy.
            CUserProxy native = default(CUserProxy);
            using (UserProxy proxy = new UserProxy(&native))
            {
                YPermsFailure failure = proxy.Login2(args.Length > 0 ? args[0] : "user", args.Length > 1 ? args[1] : "DOMAIN", args.Length > 2 ? args[2] : "password");
                Console.WriteLine("UserProxy.Login2: " + failure + " - " + Client.ErrorDescription((int)failure));
                Console.WriteLine("UserProxy.State: " + proxy.State);
            }
        }
    }
}

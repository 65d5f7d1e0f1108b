// Stand-in for the native half of the RalneLin.YPerms client (CClient and the native functions
// Client calls), compiled into the library the way the mixed-mode assembly held it.
// It stands for a permission server and always refuses: no client instance ever logs in.

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RalneLin.YPerms
{
    internal unsafe struct CClient
    {
        // No client instance is ever made, so this stays null.
        public static CClient* Instance;

        public tagYPermsStates _State;

        public int login(bool flag)
        {
            return (int)tagYPermOpsFailure.YPERM_ACCESS_DENIED;
        }
    }

    public partial class Client
    {
        static readonly IntPtr s_NoError = Marshal.StringToHGlobalAnsi("No error");
        static readonly IntPtr s_AccessDenied = Marshal.StringToHGlobalAnsi("Access denied by the permission server stand-in");

        unsafe static int Stop(CClient* client, bool bNotifyPeers)
        {
            return Stop(client);
        }

        unsafe static int Stop(CClient* client)
        {
            client->_State = tagYPermsStates.Terminated;
            return 0;
        }

        static string SelectServerComponentsInternal(List<string> compnames, int mode)
        {
            unsafe
            {
                MakeSureClientLoggedOn(GetClient());
            }
            return null;
        }

        unsafe static sbyte* YPermsErrorDescription(int failurecode)
        {
            switch ((tagYPermOpsFailure)failurecode)
            {
                case tagYPermOpsFailure.YPERM_NO_ERROR:
                    return (sbyte*)s_NoError;
                case tagYPermOpsFailure.YPERM_ACCESS_DENIED:
                    return (sbyte*)s_AccessDenied;
            }
            return null;
        }
    }
}

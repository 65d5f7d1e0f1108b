/*
 * Wraps a native permissions proxy. Each login or token call copies its strings to unmanaged ANSI
 * memory, passes raw pointers to the native method and frees the memory afterwards. The native
 * result is cast directly to YPermsFailure. Clear unregisters the native event receiver before
 * destroying it.
 */
using System;
using System.Runtime.InteropServices;

namespace RalneLin.YPerms
{
    public unsafe partial class UserProxy
    {
        public YPermsFailure Login3(string username, string domain, string password, bool flag1, bool flag2)
        {
            IntPtr user = Marshal.StringToHGlobalAnsi(username);
            IntPtr dom = Marshal.StringToHGlobalAnsi(domain);
            IntPtr pass = Marshal.StringToHGlobalAnsi(password);
            // The finally block frees the buffers whether the native call returns or throws.
            try
            {
                // The cast does not check the range, so a native code outside the enum comes
                // through as a bare number.
                return (YPermsFailure)m_UnmanagedProxy->Login((sbyte*)user, (sbyte*)dom, (sbyte*)pass, flag1, flag2);
            }
            finally
            {
                Marshal.FreeHGlobal(user);
                Marshal.FreeHGlobal(dom);
                Marshal.FreeHGlobal(pass);
            }
        }

        public YPermsFailure ResolveToken3(string token, bool flag1, bool flag2)
        {
            IntPtr tok = Marshal.StringToHGlobalAnsi(token);
            try
            {
                return (YPermsFailure)m_UnmanagedProxy->ResolveToken((sbyte*)tok, flag1, flag2);
            }
            finally
            {
                Marshal.FreeHGlobal(tok);
            }
        }

        /// <summary>
        /// Detaches and frees the event receiver. Safe to call more than once.
        /// </summary>
        public void Clear()
        {
            if (m_pEvtReceiver != null)
            {
                // The receiver is unregistered first so the native proxy stops calling it before
                // it is destroyed.
                m_UnmanagedProxy->RegisterEventReceiver(null);
                CProxyPermsEventReceiverImpl.Destruct(m_pEvtReceiver);
                Module1.delete(m_pEvtReceiver);
                m_pEvtReceiver = null;
            }
        }
    }
}

// Stand-in for the native half of the RalneLin.YPerms server (CServer, CUserProxy, CUser, the
// proxy event receiver and the revocation client), compiled into the library the way the
// mixed-mode assembly held it. It stands for a permission server and always refuses: every
// login and token fails with YPERM_ACCESS_DENIED and a revocation client is never registered.

using System;
using System.Runtime.InteropServices;

namespace RalneLin.YPerms
{
    public unsafe struct CUser
    {
        int m_UserID;

        public int UserID()
        {
            return m_UserID;
        }

        public bool CompareTo(CUser* user)
        {
            return user != null && user->m_UserID == m_UserID;
        }
    }

    public unsafe struct CUserProxy
    {
        tagYPermsStates m_State;
        long m_ConnectedAt;
        int m_UserID;
        CProxyPermsEventReceiver* m_pReceiver;

        public void RegisterEventReceiver(CProxyPermsEventReceiver* receiver)
        {
            m_pReceiver = receiver;
        }

        public tagYPermOpsFailure Login(sbyte* username, sbyte* domain, sbyte* password, bool flag1, bool flag2)
        {
            return tagYPermOpsFailure.YPERM_ACCESS_DENIED;
        }

        public tagYPermOpsFailure ResolveToken(sbyte* token, bool flag1, bool flag2)
        {
            return tagYPermOpsFailure.YPERM_ACCESS_DENIED;
        }

        public long ConnectedAt()
        {
            return m_ConnectedAt;
        }

        public int UserID()
        {
            return m_UserID;
        }

        public bool Renew()
        {
            return false;
        }

        public bool Logoff()
        {
            return false;
        }

        public tagYPermOpsFailure Renew2()
        {
            return tagYPermOpsFailure.YPERM_ACCESS_DENIED;
        }

        public tagYPermOpsFailure Logoff2()
        {
            return tagYPermOpsFailure.YPERM_ACCESS_DENIED;
        }

        public tagYPermsStates State()
        {
            return m_State;
        }
    }

    public struct CProxyPermsEventReceiver
    {
    }

    /// <summary>
    /// Holds its UserProxy through a GC handle, as the native receiver holds a gcroot.
    /// </summary>
    public unsafe struct CProxyPermsEventReceiverImpl
    {
        IntPtr m_Proxy;

        public static CProxyPermsEventReceiverImpl* Construct(CProxyPermsEventReceiverImpl* self, IUserProxyEvents proxy)
        {
            self->m_Proxy = GCHandle.ToIntPtr(GCHandle.Alloc(proxy));
            return self;
        }

        public static void Destruct(CProxyPermsEventReceiverImpl* self)
        {
            GCHandle.FromIntPtr(self->m_Proxy).Free();
        }
    }

    public struct InternalRevocation
    {
    }

    public unsafe struct CRevocationClientBase
    {
        public void RegisterUserSession(CUser* user)
        {
        }

        public void UnregisterUserSession(CUser* user)
        {
        }
    }

    internal unsafe struct CServer
    {
        static readonly CServer* s_Instance = (CServer*)Marshal.AllocHGlobal(sizeof(CServer));

        public static CServer* Instance()
        {
            return s_Instance;
        }

        public void RemoveProxy(CUserProxy* proxy)
        {
        }

        public tagYPermOpsFailure RegisterRevocationClient(CRevocationClientBase* client)
        {
            return tagYPermOpsFailure.YPERM_ACCESS_DENIED;
        }

        public void UnregisterRevocationClient()
        {
        }
    }
}

/*
 * Wraps native user, proxy, server and revocation objects, held as raw pointers, so managed code
 * can query sessions, log in and out, and receive proxy state changes. A UserProxy builds a native
 * event receiver that holds a reference to the proxy and registers it with the native proxy.
 * Server looks up the native server singleton on every call and throws when it is unavailable.
 * RemoveProxy clears and disposes the managed proxy around the native removal. Lock holds a
 * monitor from construction until disposal.
 */
using System;

namespace RalneLin.YPerms
{
    /// <summary>
    /// Nothing here frees the pointer, so the native user must stay valid for as long as this
    /// wrapper is used.
    /// </summary>
    public unsafe class UserSession
    {
        public UserSession(CUser* thisuser)
        {
            user = thisuser;
        }

        public int UserID()
        {
            return user->UserID();
        }

        /// <summary>
        /// Returns the bool from the native CompareTo on the two users; a null argument throws
        /// NullReferenceException when its user field is read.
        /// </summary>
        public bool CompareTo(UserSession usersession)
        {
            return user->CompareTo(usersession.user);
        }

        public CUser* User
        {
            get
            {
                return user;
            }
        }

        private CUser* user;
    }

    /// <summary>
    /// Meant for a using block: the constructor enters the monitor and Dispose exits it, and
    /// Dispose must run on the same thread, since Monitor.Exit requires the owning thread.
    /// </summary>
    internal class Lock : IDisposable
    {
        public Lock(object pObject)
        {
            m_pObject = pObject;
            System.Threading.Monitor.Enter(m_pObject);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                System.Threading.Monitor.Exit(m_pObject);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private object m_pObject;
    }

    public unsafe partial class UserProxy : IUserProxyEvents, IDisposable
    {
        public UserProxy(CUserProxy* thisproxy)
        {
            m_UnmanagedProxy = thisproxy;
            // Allocates 32 bytes of native memory and constructs the receiver in place with this
            // proxy, so native callbacks can reach this object; if allocation returns null, the
            // field stays null.
            CProxyPermsEventReceiverImpl* receiver = (CProxyPermsEventReceiverImpl*)Module1.@new(32ul);
            if (receiver != null)
                m_pEvtReceiver = CProxyPermsEventReceiverImpl.Construct(receiver, this);
            else
                m_pEvtReceiver = null;
            // Registration runs even when the receiver is null, in which case the native proxy is
            // given a null receiver.
            thisproxy->RegisterEventReceiver((CProxyPermsEventReceiver*)m_pEvtReceiver);
        }

        public virtual event DlgProxyStateChanged evtProxyStateChanged;

        public virtual void FireStateChanged(object sender, UserState prevState, UserState curState)
        {
            // The delegate is copied to a local first, so a handler removed by another thread
            // between the check and the call cannot cause a null invocation.
            DlgProxyStateChanged handler = evtProxyStateChanged;
            if (handler != null)
                handler(sender, prevState, curState);
        }

        public long ConnectedAt()
        {
            return m_UnmanagedProxy->ConnectedAt();
        }

        public int UserID()
        {
            return m_UnmanagedProxy->UserID();
        }

        public bool Renew()
        {
            return m_UnmanagedProxy->Renew();
        }

        public bool Logoff()
        {
            return m_UnmanagedProxy->Logoff();
        }

        /// <summary>
        /// Forwards to Login3 with both trailing flags set to true; ResolveToken2 does the same for
        /// ResolveToken3.
        /// </summary>
        public YPermsFailure Login2(string username, string domain, string password)
        {
            return Login3(username, domain, password, true, true);
        }

        public YPermsFailure ResolveToken2(string token)
        {
            return ResolveToken3(token, true, true);
        }

        public YPermsFailure Renew2()
        {
            // The native code is cast directly to YPermsFailure, so the two enumerations must keep
            // matching values.
            return (YPermsFailure)m_UnmanagedProxy->Renew2();
        }

        public YPermsFailure Logoff2()
        {
            return (YPermsFailure)m_UnmanagedProxy->Logoff2();
        }

        public CUserProxy* Proxy
        {
            get
            {
                return m_UnmanagedProxy;
            }
        }

        public UserState State
        {
            get
            {
                return (UserState)m_UnmanagedProxy->State();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the disposing path calls Clear; Dispose(false) does nothing.
                Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private CUserProxy* m_UnmanagedProxy;
        private CProxyPermsEventReceiverImpl* m_pEvtReceiver;
    }

    public unsafe class Server
    {
        public static void RemoveProxy(UserProxy proxy)
        {
            // Each Server method fetches the native singleton again and throws
            // YPermsServerException with an empty argument array when it is null.
            CServer* pServer = CServer.Instance();
            if (pServer == null)
            {
                object[] _aux = new object[0];
                throw new YPermsServerException("Couldn't get RalneLin::YPerms::Server::Instance.", _aux);
            }
            // The native pointer is read before Clear, so the server still receives it; Dispose
            // runs last and calls Clear a second time.
            CUserProxy* pProxy = proxy.Proxy;
            proxy.Clear();
            pServer->RemoveProxy(pProxy);
            proxy.Dispose();
        }

        public static bool RegisterRevocationClient(RevocationBase revocation)
        {
            CServer* pServer = CServer.Instance();
            if (pServer == null)
            {
                object[] _aux = new object[0];
                throw new YPermsServerException("Couldn't get RalneLin::YPerms::Server::Instance.", _aux);
            }
            // Returns true only when the native call reports YPERM_NO_ERROR; any other code
            // becomes false, and the specific code is lost.
            return pServer->RegisterRevocationClient((CRevocationClientBase*)revocation.Internal) == tagYPermOpsFailure.YPERM_NO_ERROR;
        }

        public static void UnregisterRevocationClient(RevocationBase revocation)
        {
            CServer* pServer = CServer.Instance();
            if (pServer == null)
            {
                object[] _aux = new object[0];
                throw new YPermsServerException("Couldn't get RalneLin::YPerms::Server::Instance.", _aux);
            }
            pServer->UnregisterRevocationClient();
        }
    }

    public unsafe class RevocationBase
    {
        //
        // Summary:
        //     Allows the revocation client to do internal actions when a user session is revoked.
        //     Default implementation empty. Reimplement to use.
        //
        // Parameters:
        //   usersession:
        //     User session that is being revoked.
        public virtual void OnRevocation(UserSession usersession)
        {
        }

        /// <summary>
        /// A null session throws NullReferenceException here, unlike UnregisterUserSession, which
        /// passes a null user to native code.
        /// </summary>
        public void RegisterUserSession(UserSession usersession)
        {
            ((CRevocationClientBase*)revocation)->RegisterUserSession(usersession.User);
        }

        public void UnregisterUserSession(UserSession usersession)
        {
            ((CRevocationClientBase*)revocation)->UnregisterUserSession(usersession == null ? null : usersession.User);
        }

        public InternalRevocation* Internal
        {
            get
            {
                return revocation;
            }
        }

        private InternalRevocation* revocation;
    }
}

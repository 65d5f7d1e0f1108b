/*
 * Lets a caller publish a service and topic on a Context and accept incoming conversations for it.
 * Creating a Server registers it with the context's listener. When an initiate arrives, the Server
 * raises OnInitiate with InitiateEventArgs, through which a handler reads the caller's machine and
 * cookie and binds its own Conversation to the native handle.
 */
using System;
using System.Text;

namespace MitaTia.Api.Talipc.Native
{
    public class InitiateEventArgs : EventArgs
    {

        internal InitiateEventArgs(IntPtr tnConv, string machine, Server server)
        {
            m_tnConv = tnConv;
            m_machine = machine;
            m_server = server;
        }

        /// <summary>
        /// Binds conv to this incoming handle with the server's upper-case service and topic,
        /// making it the target of later routed callbacks.
        /// </summary>
        public void RegisterConversation(Conversation conv)
        {
            conv.RegisterConv(m_tnConv, m_machine, m_server.Service, m_server.Topic);
        }

        public string Machine => m_machine;

        public byte[] Cookie => GetCookie();

        public string CookieString => Encoding.ASCII.GetString(GetCookie());

        /// <summary>
        /// Asks the native side for the length first, then fills a buffer of that size. Each access
        /// to Cookie or CookieString repeats both calls.
        /// </summary>
        private byte[] GetCookie()
        {
            uint len = 0;
            if (Talipc.TNGetCookieLen(m_tnConv, ref len) != 1)
                throw new Exceptions.TalipcException("TNGetCookieLen failed, possible bad conversation context");
            if (len == 0)
                return new byte[0];
            byte[] cookieData = new byte[len];
            if (Talipc.TNCopyCookie(m_tnConv, cookieData, len) != 1)
                throw new Exceptions.TalipcException("TNTNCopyCookie failed, possible bad conversation context");
            return cookieData;
        }
        private IntPtr m_tnConv;
        private string m_machine;
        private Server m_server;
    }

    public class Server : IDisposable
    {
        private bool _disposed = false;
        public Context Context { get; private set; }
        public event EventHandler<InitiateEventArgs> OnInitiate;
        internal Server(Context ctx, string service, string topic)
        {
            Context = ctx;
            // Upper-casing here matches the keys the listener builds from incoming initiates.
            Service = service.ToUpper();
            Topic = topic.ToUpper();
            Context.ServerListener.RegisterServer(this);
        }
        ~Server()
        {
            Dispose();
        }
        /// <summary>
        /// The flag lets only the first call unregister, whether it comes from user code or from
        /// the finalizer.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                Context.ServerListener.UnregisterServer(this);
            }
        }
        public string Service { get; private set; }
        public string Topic { get; private set; }

        /// <summary>
        /// Handlers run synchronously on the calling thread. The result is true whether or not a
        /// handler is attached or registers a conversation.
        /// </summary>
        internal bool ProcessInitiate(IntPtr conv, string machine)
        {
            InitiateEventArgs args = new InitiateEventArgs(conv, machine, this);
            if (OnInitiate != null)
                OnInitiate(this, args);
            return true;
        }
    }
}

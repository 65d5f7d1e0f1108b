/*
 * Listens for a Context. It keeps the Server objects registered by service and topic and answers
 * each incoming initiate by finding the matching Server and letting it accept the new
 * conversation. Every other native callback goes to the Conversation registered for that handle. A
 * Server's initiate handler must call RegisterConversation on the event args; otherwise later
 * callbacks for that handle find no conversation and are answered with 0. Registration and
 * deregistration keep the managed map and the native service table in step.
 */
using System;
using System.Collections.Generic;

namespace MitaTia.Api.Talipc.Native
{
    public class MessageRoutingConversation : Conversation
    {
        /// <summary>
        /// Supplies the native context handle used for service registration and deregistration.
        /// </summary>
        private Context Context { get; set; }

        public MessageRoutingConversation(Context ctx)
        {
            Context = ctx;
        }
        /// <summary>
        /// Keyed by the server's upper-case service and topic. Tuple compares by value, so a fresh
        /// key built from the same two strings finds the entry.
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, Server> _servers = new Dictionary<Tuple<string, string>, Server>();

        /// <summary>
        /// Rejects duplicates before touching the native side and records the server only after
        /// TNRegisterService succeeds, so a failed native call leaves the map unchanged.
        /// </summary>
        internal void RegisterServer(Server serv)
        {
            Tuple<string, string> key = new Tuple<string, string>(serv.Service, serv.Topic);
            if (_servers.ContainsKey(key))
                throw new Exceptions.TalipcException("Service already registered");
            if (Talipc.TNRegisterService(Context.Handle, serv.Service, serv.Topic, 0) == 0)
                throw new Exceptions.TalipcException("TNRegisterService failed");
            _servers[key] = serv;
        }

        /// <summary>
        /// Throws if the server was never recorded. When the context handle is already zero, native
        /// deregistration is skipped but the entry is still removed.
        /// </summary>
        internal void UnregisterServer(Server serv)
        {
            Tuple<string, string> key = new Tuple<string, string>(serv.Service, serv.Topic);
            if (!_servers.ContainsKey(key))
                throw new Exceptions.TalipcException("Service not registered");
            if (Context.Handle != IntPtr.Zero)
                if (Talipc.TNDeregisterService(Context.Handle, serv.Service, serv.Topic) == 0)
                    throw new Exceptions.TalipcException("TNDeregisterService failed");
            _servers.Remove(key);
        }

        /// <summary>
        /// Upper-cases the incoming names to match the keys Server builds, which makes lookup
        /// case-insensitive: service "line" and topic "data" find a server created as "Line" and
        /// "Data". ProcessInitiate returns true once its handlers finish, so the result depends on
        /// the lookup.
        /// </summary>
        internal override int OnTNInitiate(IntPtr ctx, ref IntPtr conv, string szMachine, string szService, string szTopic, IntPtr ptndProcs)
        {
            Tuple<string, string> key = new Tuple<string, string>(szService.ToUpper(), szTopic.ToUpper());
            Server server;
            if (!_servers.TryGetValue(key, out server))
                return 0;
            if (!server.ProcessInitiate(conv, szMachine))
                return 0;
            return 1;
        }

        /// <summary>
        /// pInitData is not read and the three names are passed as "?". This succeeds only if a
        /// server is registered under service "?" and topic "?".
        /// </summary>
        internal override int OnTNInitiateEx2(IntPtr ctx, ref IntPtr conv, IntPtr pInitData)
        {
            return OnTNInitiate(ctx, ref conv, "?", "?", "?", IntPtr.Zero);
        }

        /// <summary>
        /// Every remaining override follows this pattern: look up the Conversation registered for
        /// the handle and delegate to its own handler, or return 0 when the handle has none.
        /// </summary>
        internal override int OnTNAdvise(IntPtr conv, int bDeferUpd, int bAckReq, string szFormat, string szItem)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNAdvise(conv, bDeferUpd, bAckReq, szFormat, szItem);
            return 0;
        }

        internal override int OnTNAdviseRequest(IntPtr conv, int bDeferUpd, int bAckReq, string szFormat, string szItem)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNAdviseRequest(conv, bDeferUpd, bAckReq, szFormat, szItem);
            return 0;
        }

        internal override int OnTNData(IntPtr conv, int bResponse, int bRelease, int bNotLastPage, string szFormat, uint dwLen, IntPtr data, string szItem)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNData(conv, bResponse, bRelease, bNotLastPage, szFormat, dwLen, data, szItem);
            return 0;
        }

        /// <summary>
        /// Delegating lets a conversation's own OnTNDiscard override run; the base version returns
        /// 0.
        /// </summary>
        internal override int OnTNDiscard(IntPtr conv, string szFormat, string szItem, byte[] data, uint dwDataLen, long dwFilledBytes, long dwAvailableBytes, int bUncompressed)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNDiscard(conv, szFormat, szItem, data, dwDataLen, dwFilledBytes, dwAvailableBytes, bUncompressed);
            return 0;
        }

        internal override int OnTNExecAck(IntPtr conv, string szExec, ushort wStatus)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNExecAck(conv, szExec, wStatus);
            return 0;
        }

        internal override int OnTNExecute(IntPtr conv, string szExecute)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNExecute(conv, szExecute);
            return 0;
        }

        internal override int OnTNInitAck(IntPtr conv, string szService, string szTopic, int bResult, int bFinal)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNInitAck(conv, szService, szTopic, bResult, bFinal);
            return 0;
        }

        internal override int OnTNOtherAck(IntPtr conv, string szItem, ushort wStatus)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNOtherAck(conv, szItem, wStatus);
            return 0;
        }

        internal override int OnTNPoke(IntPtr conv, int bRelease, string szFormat, uint dwLen, IntPtr data, string szItem)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNPoke(conv, bRelease, szFormat, dwLen, data, szItem);
            return 0;
        }

        internal override int OnTNRequest(IntPtr conv, string szFormat, string szItem)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNRequest(conv, szFormat, szItem);
            return 0;
        }

        internal override int OnTNRequest2(IntPtr conv, string szFormat, string szItem, int bPagedRequest)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNRequest2(conv, szFormat, szItem, bPagedRequest);
            return 0;
        }

        /// <summary>
        /// Delegating does not remove the handle from the shared map; in the code shown only
        /// Dispose and CloseAll do that.
        /// </summary>
        internal override int OnTNTerminate(IntPtr conv)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNTerminate(conv);
            return 0;
        }

        internal override int OnTNTerminateEx(IntPtr conv, ushort wTermCause)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNTerminateEx(conv, wTermCause);
            return 0;
        }

        internal override int OnTNUnadvise(IntPtr conv, string szFormat, string szItem)
        {
            Conversation c = GetConv(conv);
            if (c != null)
                return c.OnTNUnadvise(conv, szFormat, szItem);
            return 0;
        }
    }
}

/*
 * Wraps the exports of the native client-adapter library for managed callers. ApiCreateAdaptor
 * turns each ClientAdapter callback into a Cdecl delegate and hands them to the library. When the
 * library returns a non-zero handle, the delegates are stored in s_callbacks under it.
 * ApiFreeAdaptor frees the handle first and only then drops that entry. Connection info from all
 * adapters goes through one static delegate to whatever OnConnectionInfoCallback holds at the
 * moment of the call. The other exports take the handle and are called directly.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;

namespace MitaTia.Api.ClientAdapter.Native {
    /// <summary>
    /// Calls into the native client-adapter library. Native data arrives as (pointer, length) and
    /// is copied into the byte[] the ClientAdapter callbacks take. The callback delegates of an
    /// adapter are kept alive until ApiFreeAdaptor, since the library calls them until then.
    /// </summary>
    internal static class MimedorCA80 {
        /// <summary>
        /// Unlike the adapter callbacks, no copy is made here: the handler gets the pointer and
        /// length just as the library passed them.
        /// </summary>
        public delegate void DFNConnectionInfoCallback(string szItem, IntPtr pData, uint dwLength);

        /// <summary>
        /// Receives the info blocks (such as "CONNECTION") of every adapter.
        /// </summary>
        public static DFNConnectionInfoCallback OnConnectionInfoCallback;

        /// <summary>
        /// Every DllImport in this class, including the nested Native class, names this library.
        /// </summary>
        private const string Lib = "MimedorCA80";

        /// <summary>
        /// Each native delegate is Cdecl to match the exports. The ones carrying strings use Ansi,
        /// so char* arguments arrive as managed strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NOnInitAck(ushort bStatus);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void NOnAck(string szItem, ushort bStatus);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void NOnUpdate(string szItem, string szFormat, IntPtr pData, uint dwLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void NOnResponse(string szItem, string szFormat, IntPtr pData, uint dwLength, ushort bLastPage);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NOnTerminate(uint reason);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void NOnConnectionInfo(string szItem, IntPtr pData, uint dwLength);

        /// <summary>
        /// There is one entry per adapter handle, holding the six delegates built for it. While the
        /// entry exists, the garbage collector cannot collect delegates whose function pointers the
        /// library still holds. If a later create returned the same handle, its array would replace
        /// the old one.
        /// </summary>
        private static readonly ConcurrentDictionary<IntPtr, Delegate[]> s_callbacks = new ConcurrentDictionary<IntPtr, Delegate[]>();

        /// <summary>
        /// Being static readonly, this single delegate lives as long as the class and serves every
        /// adapter. The field is read into a local, so clearing OnConnectionInfoCallback on another
        /// thread between the check and the call cannot cause a null call.
        /// </summary>
        private static readonly NOnConnectionInfo s_onConnectionInfo = (item, data, len) => {
            DFNConnectionInfoCallback cb = OnConnectionInfoCallback;
            if (cb != null)
                cb(item, data, len);
        };

        /// <summary>
        /// A zero length returns an empty array without reading the pointer, so a null pointer with
        /// length 0 is accepted.
        /// </summary>
        private static byte[] Copy(IntPtr pData, uint dwLength) {
            byte[] data = new byte[dwLength];
            if (dwLength > 0)
                Marshal.Copy(pData, data, 0, (int)dwLength);
            return data;
        }

        public static IntPtr ApiCreateAdaptor(string user, string domain, string machine, string service, string topic,
                                              CaConnect connectType,
                                              ClientAdapter.DFNOnInitAck onInitAck,
                                              ClientAdapter.DFNOnExecAck onExecAck,
                                              ClientAdapter.DFNOnOtherAck onOtherAck,
                                              ClientAdapter.DFNOnUpdate onUpdate,
                                              ClientAdapter.DFNOnResponse onResponse,
                                              ClientAdapter.DFNOnTerminate onTerminate) {
            // The order is fixed: indexes 0 to 5 are cast back in the call below. ExecAck and
            // OtherAck share the NOnAck signature but wrap different targets. Only Update and
            // Response copy their data; for example, a 12-byte update becomes a new byte[12].
            Delegate[] cbs = {
                new NOnInitAck(s => onInitAck(s)),
                new NOnAck((i, s) => onExecAck(i, s)),
                new NOnAck((i, s) => onOtherAck(i, s)),
                new NOnUpdate((i, f, p, n) => onUpdate(i, f, Copy(p, n))),
                new NOnResponse((i, f, p, n, l) => onResponse(i, f, Copy(p, n), l)),
                new NOnTerminate(r => onTerminate(r)),
            };
            // The same static s_onConnectionInfo is passed for every adapter.
            IntPtr ca = Native.ApiCreateAdaptor(user, domain, machine, service, topic, (uint)connectType,
                                                (NOnInitAck)cbs[0], (NOnAck)cbs[1], (NOnAck)cbs[2], (NOnUpdate)cbs[3],
                                                (NOnResponse)cbs[4], (NOnTerminate)cbs[5], s_onConnectionInfo);
            // On failure the array is referenced only by this local, so it becomes collectable
            // once the method returns.
            if (ca != IntPtr.Zero)
                s_callbacks[ca] = cbs;
            return ca;
        }

        /// <summary>
        /// The native free runs before the entry is removed, so the delegates stay reachable while
        /// the library may still call them during the free. TryRemove on an unknown handle just
        /// returns false.
        /// </summary>
        public static int ApiFreeAdaptor(IntPtr ca) {
            int rc = Native.ApiFreeAdaptor(ca);
            Delegate[] cbs;
            s_callbacks.TryRemove(ca, out cbs);
            return rc;
        }

        /// <summary>
        /// The int results of these exports are returned to the caller as is.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ApiStartup();
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ApiShutdown();
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int CASetYpermBlobSection(string service, string permBlocks);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CASetTerminateFlag(int flag);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiSetToken(IntPtr ca, string glx2Token);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ApiConnect(IntPtr ca);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiRequest(IntPtr ca, string item, string format, ushort paged);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiAdvise(IntPtr ca, string item, string format);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiAdviseRequest(IntPtr ca, string item, string format);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiUnadvise(IntPtr ca, string item, string format);
        /// <summary>
        /// The byte[] is marshaled as a pointer to its contents, and len is passed separately as
        /// its size.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiPoke(IntPtr ca, string item, string format, byte[] data, uint len);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiExecute(IntPtr ca, string item);
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ApiTerminate(IntPtr ca, uint reason);
        /// <summary>
        /// The library writes into buf as an ANSI buffer, with capacity passed alongside as its
        /// size.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ApiGetServerMachine(IntPtr ca, StringBuilder buf, uint capacity);

        /// <summary>
        /// The raw create and free exports stay private here, so callers go through the wrappers
        /// that maintain s_callbacks.
        /// </summary>
        private static class Native {
            [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern IntPtr ApiCreateAdaptor(string user, string domain, string machine, string service, string topic, uint connectType,
                                                         NOnInitAck onInitAck, NOnAck onExecAck, NOnAck onOtherAck, NOnUpdate onUpdate,
                                                         NOnResponse onResponse, NOnTerminate onTerminate, NOnConnectionInfo onConnectionInfo);
            [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ApiFreeAdaptor(IntPtr ca);
        }
    }
}

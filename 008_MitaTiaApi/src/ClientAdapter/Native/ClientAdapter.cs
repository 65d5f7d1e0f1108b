/*
 * Wraps one native client adaptor handle created through MimedorCA80 and turns its raw callbacks
 * into virtual methods that subclasses override. The constructor registers the permission section
 * for its service, then creates the handle, passing lambdas that turn ushort statuses into bool
 * and the page flag into a not-last-page bool. A static flag set by Startup gates every wrapper
 * call: until Startup has run, each returns false or null without touching the native side.
 * Dispose frees the handle and zeroes it, so repeated calls do nothing.
 */
using System;

namespace MitaTia.Api.ClientAdapter.Native {
    using System.Text;

    internal class ClientAdapter : IDisposable {
        public delegate void DFNOnExecAck(string szItem, ushort bStatus);

        public delegate void DFNOnInitAck(ushort bStatus);

        public delegate void DFNOnOtherAck(string szItem, ushort bStatus);

        /// <summary>
        /// pData arrives as a managed byte array, and bLastPage is compared with 1 by the
        /// constructor's lambda before subclasses see it.
        /// </summary>
        public delegate void DFNOnResponse(string szItem, string szFormat, byte[] pData, ushort bLastPage);

        public delegate void DFNOnTerminate(uint reason);

        public delegate void DFNOnUpdate(string szItem, string szFormat, byte[] pData);
        #region Unmanaged Resource Management
        /// <summary>
        /// Holds the handle returned by ApiCreateAdaptor, and is IntPtr.Zero after Dispose; every
        /// wrapper passes it as the first native argument.
        /// </summary>
        private IntPtr _ca = IntPtr.Zero;

        public void Dispose() {
            if (_ca != IntPtr.Zero)
            {
                MimedorCA80.ApiFreeAdaptor(_ca);
                _ca = IntPtr.Zero;
            }
        }
        #endregion

        /// <summary>
        /// Static, so it is shared by every adapter in the process; Startup sets it and only a
        /// forced Shutdown clears it.
        /// </summary>
        private static bool m_ca_started;

        private bool statusToBool(ushort status) { return (status != 0); }

        // Callbacks handed to the native adapter are held here for the adapter's lifetime.
        private DFNOnInitAck m_onInitAck;
        private DFNOnExecAck m_onExecAck;
        private DFNOnOtherAck m_onOtherAck;
        private DFNOnUpdate m_onUpdate;
        private DFNOnResponse m_onResponse;
        private DFNOnTerminate m_onTerminate;

        /// <summary>
        /// The permission blocks are set for the service before ApiCreateAdaptor is called. Each
        /// callback is stored in its field inside the argument list, so the field and the native
        /// side hold the same delegate instance.
        /// </summary>
        public ClientAdapter(string user, string domain, string machine, string service, string topic, CaConnect connectType, string permBlocks) {
            MimedorCA80.CASetYpermBlobSection(service, permBlocks);

            // Status lambdas map 0 to false and any nonzero value to true. For responses, lastPage
            // 1 gives notLastPage false, while any other value, such as 0 or 2, gives true.
            _ca = MimedorCA80.ApiCreateAdaptor(
                user,
                domain,
                machine,
                service,
                topic,
                connectType,
                m_onInitAck = (ushort status) => OnInitAck(status != 0),
                m_onExecAck = (string item, ushort status) => OnExecAck(item, statusToBool(status)),
                m_onOtherAck = (string item, ushort status) => OnOtherAck(item, statusToBool(status)),
                m_onUpdate = OnUpdate,
                m_onResponse = (string item, string format, byte[] data, ushort lastPage) => OnResponse(item, format, data, (lastPage == 1) ? false : true),
                m_onTerminate = OnTerminate);
        }


        /// <summary>
        /// Only the first call does any work, and later calls return at once. After ApiStartup it
        /// registers the same permission list for four fixed service names and sets the native
        /// terminate flag to 1.
        /// </summary>
        public static void Startup() {
            if (!m_ca_started) {
                m_ca_started = true;
                MimedorCA80.ApiStartup();

                MimedorCA80.CASetYpermBlobSection("ACCOUNT_GATEWAY", "DOTNETTOOLKIT,ADMIN,EXCHANGE,USER");
                MimedorCA80.CASetYpermBlobSection("ORDSRV", "DOTNETTOOLKIT,ADMIN,EXCHANGE,USER");
                MimedorCA80.CASetYpermBlobSection("ADMIN_GATEWAY", "DOTNETTOOLKIT,ADMIN,EXCHANGE,USER");
                MimedorCA80.CASetYpermBlobSection("SOLSRV", "DOTNETTOOLKIT,ADMIN,EXCHANGE,USER");

                MimedorCA80.CASetTerminateFlag(1);
            }
        }

        /// <summary>
        /// Passes false to the forced overload, so the CA keeps running and m_ca_started stays set;
        /// the call has no effect.
        /// </summary>
        public static void Shutdown() {
            Shutdown(false);
        }

        // Be very careful using this.  This static method will shut down the CA regardless of the number of objects using it.
        // Objects using the CA will be unable to send ApiFreeAdaptor because the CA is unavailable, resulting in an unrecoverable memory leak.
        public static void Shutdown(bool forceShutdown) {
            if (m_ca_started && forceShutdown) {
                m_ca_started = false;
                MimedorCA80.ApiShutdown();
            }
        }

        public virtual void OnInitAck(bool status) { }

        public virtual void OnExecAck(string item, bool status) { }

        public virtual void OnOtherAck(string item, bool status) { }

        public virtual void OnUpdate(string item, string format, byte[] data) { }

        public virtual void OnResponse(string item, string format, byte[] data, bool notLastPage) { }

        public virtual void OnTerminate(uint reason) { }

        public virtual void OnExecute(string command) { }

        private bool ToBool(int x) { return (x != 0); }


        //
        // API Adapter wrappers
        //
        public bool SetToken(string glx2Token) {
            // As in every wrapper below, nothing is sent before Startup has run, and a nonzero
            // native result becomes true.
            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiSetToken(_ca, glx2Token));
        }

        public bool Connect() {

            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiConnect(_ca));
        }

        public bool Request(string item, string format, bool usePaged = false) {
            if (!m_ca_started)
                return false;

            // The paging choice reaches native code as 1 or 0.
            return ToBool(MimedorCA80.ApiRequest(_ca, item, format, usePaged ? (ushort)1 : (ushort)0));
        }

        public bool Advise(string item, string format) {
            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiAdvise(_ca, item, format));
        }

        public bool AdviseRequest(string item, string format) {
            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiAdviseRequest(_ca, item, format));
        }

        public bool Unadvise(string item, string format) {
            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiUnadvise(_ca, item, format));
        }

        public bool Poke(string item, string format, byte[] data) {
            if (!m_ca_started)
                return false;

            // The length is taken from data.Length, so a null array throws here before any native
            // call is made.
            return ToBool(MimedorCA80.ApiPoke(_ca, item, format, data, (uint) data.Length));
        }

        public bool Execute(string item) {
            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiExecute(_ca, item));
        }

        public bool Terminate(uint reason) {
            if (!m_ca_started)
                return false;

            return ToBool(MimedorCA80.ApiTerminate(_ca, reason));
        }

        public string GetServerMachine() {
            if (!m_ca_started)
                return null;

            // Fixed 1024-character buffer whose capacity is passed as the size limit. A native
            // result of 0 yields null; otherwise the filled text is returned.
            StringBuilder srvMach = new StringBuilder(1024);
            if (MimedorCA80.ApiGetServerMachine(_ca, srvMach, (uint)srvMach.Capacity) == 0)
                return null;

            return srvMach.ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.XPerms;

namespace MitaTia.Api.Domain.Order
{

    /// <summary>
    /// The order cache represents a cachable context for order generation and receipt. As users
    /// may switch between paper and live accounts, this is similar to FIXO's cache ID or JRT's orderContext string, but
    /// very unlike these, it carries with it uniquely-identifiable orders from the MitaTia exchange/broker emulator for
    /// the given account, represented by OrderRecords in the OrderTable. Since MitaTia uses ORDER_ID to uniquely identify
    /// clients, ORDER_ID will also need to be uniquely assigned by the application by VALIDATE_ID and ORDER_ID. See the
    /// ORDER_ID vs. VALIDATE_ID documentation for more information.
    /// </summary>
    /// <remarks>
    /// The OrderCache is a unique context for which ORDER_ID must be unique, and is similar to MitaTia EMS windows.
    /// Multiple order cache instances may be constructed, but only one needs to be Started; the proxy is created per-Initialize()
    /// (per ToolkitApp). As the IOrderCache does not define trading blotters but maintains a compartmentalized context for
    /// orders, it can be encorcuaged. Remember that if the limits and such are not trackable on the backend (e.g. get_next I/O)
    /// that the provided ToolkitApp context only allows a uniquely-identifiable order stream, or one that's wrapped in
    /// each application by blotter ID tags. As such, this context exposes two boolean variables to insure an order's status
    /// can be tracked through the OnlyLiveOrPending ctor flag or by submission from this context, via the OnlyForSending ctor flag.
    /// </remarks>
    public interface IOrderCache
    {
        /// <summary>
        /// When a data source connects
        /// </summary>
        event EventHandler<EventArgs> OnLive;
        /// <summary>
        /// When a data source disconnects
        /// </summary>
        event EventHandler<EventArgs> OnDead;

        /// <summary>
        /// When data is received
        /// </summary>
        event EventHandler<DataEventArgs<OrderRecord>> OnOrder;

        /// <summary>
        /// When an acknowledgement response is received.
        /// </summary>
        event EventHandler<AckEventArgs> OnAck;

        /// <summary>
        /// When only for sending is enabled, the very Submit*() methods have to be used to generate tracked
        /// orders. Otherwise, OnOrder will execute against orders regardless of whether or not they are
        /// from this OrderCache context or not (how many applications are using the same physical hardware slot).
        /// If only for sending is set to false, one can open up multiple OrderCache instances to gain compartmentalized
        /// access to orders of different type.
        /// </summary>
        bool OnlyForSending { get; set; }

        /// <summary>
        /// When only requested live or pending is set, the cache will only subscribe to orders that are still being processed in/out
        /// of the system. Upon completion of execution, these orders will be dropped from the cache.
        /// </summary>
        bool OnlyRequestLiveOrPending { get; set; }
        
        /// <summary>
        /// When only request submits are set, the cache will only subscribe to orders that were submitted, whether still processing or completed.
        /// </summary>
        bool OnlyRequestSubmits { get; set; }
        
        /// <summary>
        /// When only advise is enabled, client-initiated requests will be blocked.
        /// </summary>
        bool OnlyAdvise { get; set; }

        /// <summary>
        /// The reconnect interval between a valid connection to the backend, in seconds.
        /// </summary>
        double TimeoutInterval { get; }

        /// <summary>
        /// The reconnect interval (in s) to the backend, when disconnected.
        /// </summary>
        double ReconnectInterval { get; }

        /// <summary>
        /// Start the OrderCache (instantiating a backend, specifically ORDER_LIVE_DATA) and begins exchanging data with it.
        /// </summary>
        void Start();

        /// <summary>
        /// Submit an order, automatically generating a unique ORDER_ID and VALIDATE_ID.
        /// </summary>
        /// <param name="bld">An order builder</param>
        void SubmitOrder(IOrderBuilder bld);

        /// <summary>
        /// Submit a cancel for an order.
        /// </summary>
        /// <param name="bld">A cancellation builder</param>
        void SubmitCancel(CancelBuilder bld);

        /// <summary>
        /// Seeds a symbol into the SecurityCache used by the Hummingbird strategy algorithm.
        /// </summary>
        /// <param name="bld">A seeding builder</param>
        void SubmitSeedSecurityCacheMessage(SeedSecurityCacheBuilder bld);

        /// <summary>
        /// Submit a mass cancel for all orders within this cache context.
        /// </summary>
        /// <param name="bld">A mass cancel builder</param>
        void SubmitCancel(CancelAllBuilder bld);

        /// <summary>
        /// Submit a change for an order, replacing the sequence number.
        /// </summary>
        /// <param name="bld"></param>
        void SubmitChange(ChangeBuilder bld);

        /// <summary>
        /// Get the backend instance of XPERMS_ACCOUNTS (might not be synchronously initialized at construction).
        /// </summary>
        /// <returns></returns>
        List<XPermsAccountsRecord> GetXPermsAccountsRecords ();

        /// <summary>
        /// Get a list of the names these accounts go by (there are typically two aliases per account per user)
        /// </summary>
        /// <returns></returns>
        List<string> GetAllAccounts();

        /// <summary>
        /// Sends a request manually. The user must ensure this is a valid order cache request, and correctly formatted.
        /// </summary>
        /// <param name="sTQL">The TQL string to request on</param>
        void SendRequest(string sTQL );
        /// <summary>
        /// These two send the cache's opening request and opening advise. If OnlyAdvise is set,
        /// client requests are blocked, so the startup request only matters when that flag is off.
        /// </summary>
        void SendStartUpRequest();
        /// <summary>
        /// The advise keeps order updates arriving on OnOrder after the first snapshot has been
        /// delivered.
        /// </summary>
        void SendStartUpAdvise();

        /// <summary>
        /// Send a request to the primary table for the OrderCache, ORDER_LIVE_DATA.
        /// </summary>
        void ReQuery();
        
        
        /// <summary>
        /// Sets the user token equivalent to the returned format of XPERMS_ACCOUNTS, GLX2
        /// </summary>
        /// <param name="glx2"></param>
        void SetUserToken(string glx2);

        /// <summary>
        /// Sets the EntitlementServer machine name, if other than localhost.
        /// </summary>
        /// <param name="machine"></param>
        void SetMachine(String machine);
    }
}

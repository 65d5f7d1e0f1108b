/*
 * Declares the order-entry contract that EntryBook implements: connection and readiness checks,
 * sent and live counters, tag-keyed submit, change and cancel calls, a cancel-all by account or
 * for the whole book, a refresh of past order events, id lookup by tag, and account listing.
 */
using System.Collections.Generic;
namespace ApiProxy.Entry
{
    //Purpose of the interface is to allow us to use moles to unit test EntryBook
    public interface IEntryBook
    {
        bool Connected { get; }
        int NumLive { get; }
        int NumChangesSent { get; }
        int NumOrdersSent { get; }
        int NumCancelsSent { get; }
        void Submit(string tag, string bank, string branch, string customer, string deposit, string route, string symbol, int secType, string buyOrSell, int volume, double price, ushort baseCode, string expiration, string fields, bool isStagedOrder = false);
        string LookupId(string tag);
        void Dispose();
        void Change(string tag, string id, string fields);
        void Cancel(string tag, string id);
        void CancelAll(string bank, string branch, string customer, string deposit, string symbol, string buyOrSell);
        void RequestPastOrderEvents (int nSecondsBack);
        bool IsReady();
        void CancelAll();
        List<string> GetAccounts();
    }
}

/*
 * Checks that every order action of OrderEntry is refused when only one of its two permissions is
 * held. A subclass grants MITATIA/ORDERENTRYSCRIPTING itself and connects to a book that records
 * its calls. It fakes symbol lookup and signals once the toolkit's own check of the other
 * permission has run. The test then expects each action to throw the same Not Permissioned
 * message, with nothing reaching the book.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ApiProxy;
using ApiProxy.Entry;
using MitaTia.Api.Application;
using Xunit;

namespace Program.Tests.ApiProxy
{
    public class OrderEntryPermissionTests
    {
        /// <summary>
        /// An order entry over a connected book of the test's own, whose symbol lookups succeed
        /// and whose MITATIA/ORDERENTRYSCRIPTING permission is granted; MITATIAFOREXCEL/PERMIT is
        /// left to the toolkit's own check.
        /// </summary>
        class HalfPermittedOrderEntry : OrderEntry
        {
            /// <summary>
            /// Set just after the base permission lookup returns; the test waits on it before
            /// trying any order action.
            /// </summary>
            public readonly ManualResetEvent Checked = new ManualResetEvent(false);
            /// <summary>
            /// The book appends every Submit, Change and Cancel call here, so an empty list shows
            /// that no refused action reached the book.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public override void AddRef() { }

            public override bool Connect()
            {
                Book = new Book(Calls);
                return true;
            }

            /// <summary>
            /// Resolves any symbol to itself with security type 1, so a refusal can only come from
            /// permissions and not from a failed lookup.
            /// </summary>
            protected override bool TryBbgLookup(string bbg, ToolkitApp app)
            {
                _mimedorSym = bbg;
                _secType = 1;
                return true;
            }

            protected override bool TryLiveQuoteLookup(string symbol, ToolkitApp app) { return false; }

            /// <summary>
            /// Only the MITATIA app is answered with YES here; every other app, MITATIAFOREXCEL
            /// among them, goes to the base lookup, whose result is returned unchanged after
            /// signalling Checked.
            /// </summary>
            protected override List<string> GetAppPerm(string app, string module)
            {
                if (app == "MITATIA")
                    return new List<string> { "YES" };
                var perm = base.GetAppPerm(app, module);
                Checked.Set();
                return perm;
            }
        }

        class Book : IEntryBook
        {
            readonly List<string> _calls;
            public Book(List<string> calls) { _calls = calls; }
            public bool Connected { get { return true; } }
            public int NumLive { get { return 0; } }
            public int NumChangesSent { get { return 0; } }
            public int NumOrdersSent { get { return 0; } }
            public int NumCancelsSent { get { return 0; } }
            public void Submit(string tag, string bank, string branch, string customer, string deposit, string route, string symbol, int secType, string buyOrSell, int volume, double price, ushort baseCode, string expiration, string fields, bool isStagedOrder = false) { _calls.Add("Submit " + tag); }
            public string LookupId(string tag) { return ""; }
            public void Dispose() { }
            public void Change(string tag, string id, string fields) { _calls.Add("Change " + tag); }
            public void Cancel(string tag, string id) { _calls.Add("Cancel " + tag); }
            public void CancelAll(string bank, string branch, string customer, string deposit, string symbol, string buyOrSell) { _calls.Add("AccountCancelAll"); }
            public void RequestPastOrderEvents(int nSecondsBack) { }
            public bool IsReady() { return true; }
            public void CancelAll() { _calls.Add("CancelAll"); }
            public List<string> GetAccounts() { return new List<string>(); }
        }

        [Fact]
        public void OrderActionsAreRefusedWithoutBothPermissions()
        {
            TestPerms.GrantAll();
            var oe = new HalfPermittedOrderEntry();
            // Checked must be set within five seconds. Because it is set before GetAppPerm
            // returns, the short sleep gives OrderEntry time to act on the result before the
            // actions run.
            Assert.True(oe.Checked.WaitOne(5000));
            Thread.Sleep(100);

            // Both plain and staged orders, a change, a cancel and both forms of cancel-all are
            // tried, and each must throw.
            string[] refused =
            {
                Assert.Throws<Exception>(() => oe.SendOrder("t1", "1", "2", "3", "4", "DEMO", "IBM", "BUY", 100, 150.25, "DAY")).Message,
                Assert.Throws<Exception>(() => oe.SendStagedOrder("t2", "1", "2", "3", "4", "DEMO", "IBM", "BUY", 100, 150.25, "DAY", "", true)).Message,
                Assert.Throws<Exception>(() => oe.ChangeOrder("t1", "20401=200")).Message,
                Assert.Throws<Exception>(() => oe.CancelOrder("t1")).Message,
                Assert.Throws<Exception>(() => oe.CancelAll()).Message,
                Assert.Throws<Exception>(() => oe.AccountCancelAll("1", "2", "3", "4", "IBM", "BUY")).Message,
            };
            foreach (string message in refused)
                Assert.Contains("Not Permissioned: Missing MITATIA/ORDERENTRYSCRIPTING or MITATIAFOREXCEL/PERMIT", message);
            // No call may have reached the book, and the refusal must also be kept as the last
            // error.
            Assert.Empty(oe.Calls);
            Assert.Contains("Not Permissioned", oe.LastError());
        }
    }
}

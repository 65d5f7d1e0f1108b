/*
 * Tests drive OrderEntry against a StandInServer serving apiproxy.dat, granting permissions
 * through TestPerms at the start of each test and refusing them at its end. A second connection,
 * an OrderCache on the same toolkit app, pushes the server's order events into a queue built by
 * Watch, and Take turns the next event into a short line the test compares. Ready returns an entry
 * only once it reports IsReady and its private authentication flag is set, so order calls are
 * never made too early. Each test disconnects every entry it creates before the server and app are
 * disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using ApiProxy;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Domain.Order;
using Program.Tests.StandIn;
using Xunit;

namespace Program.Tests.ApiProxy
{
    public class OrderEntryTests
    {
        /// <summary>
        /// An order entry whose MITATIA/ORDERENTRYSCRIPTING and MITATIAFOREXCEL/PERMIT permissions
        /// are granted.
        /// </summary>
        class PermittedOrderEntry : OrderEntry
        {
            /// <summary>
            /// Answers "YES" for every app and module, so the permission check of the entry under
            /// test passes whatever it asks.
            /// </summary>
            protected override List<string> GetAppPerm(string app, string module)
            {
                return new List<string> { "YES" };
            }
        }

        /// <summary>
        /// Blocks up to 10 seconds for the next queued event and fails the test if none arrives.
        /// </summary>
        static string Take(BlockingCollection<OrderRecord> q)
        {
            OrderRecord r;
            Assert.True(q.TryTake(out r, 10000));
            // The event becomes type, status, display name and volume joined by spaces, e.g.
            // "UserSubmitOrder LIVE IBM 100".
            return string.Join(" ", r.Type, r.CurrentStatus, r.DispName, r.Volume);
        }

        static void Until(Func<bool> done)
        {
            // The condition is tested before each 50 ms sleep, so a condition already true returns
            // at once; after 10 seconds the assertion fails the test.
            for (DateTime end = DateTime.Now.AddSeconds(10); !done(); Thread.Sleep(50))
                Assert.True(DateTime.Now < end);
        }

        /// <summary>
        /// The server's order events, which the test sees over a connection of its own.
        /// </summary>
        static BlockingCollection<OrderRecord> Watch(OrderCache watch)
        {
            // Filled from the cache's event thread and drained by Take on the test's thread;
            // BlockingCollection handles that hand-over.
            var events = new BlockingCollection<OrderRecord>();
            var live = new ManualResetEvent(false);
            watch.OnOrder += (s, e) =>
            {
                // Events whose Response flag is set are skipped; every record of each other event
                // is queued in its own order.
                if (!e.Response)
                    foreach (OrderRecord r in e)
                        events.Add(r);
            };
            // Both handlers are attached before Start, so a live signal raised during Start is not
            // lost.
            watch.OnLive += (s, e) => live.Set();
            watch.Start();
            // The test goes on only after the cache is live, so the events it then queues are
            // those of the test's own calls.
            Assert.True(live.WaitOne(10000));
            return events;
        }

        static PermittedOrderEntry Ready()
        {
            var oe = new PermittedOrderEntry();
            // Order calls are refused until the permission check's thread sets this flag.
            FieldInfo authenticated = typeof(OrderEntry).GetField("_userAuthenticated", BindingFlags.NonPublic | BindingFlags.Instance);
            // The private field is found by name; if it were renamed, GetField would return null
            // and the read inside Until would throw.
            Until(() => oe.IsReady && (bool)authenticated.GetValue(oe));
            return oe;
        }

        [Fact]
        public void AnOrderIsSentChangedAndCancelledByItsTag()
        {
            TestPerms.GrantAll();
            using (new StandInServer("apiproxy.dat"))
            using (var app = new ClientAdapterToolkitApp())
            using (var watch = new OrderCache(app))
            {
                var events = Watch(watch);
                var oe = Ready();
                try
                {
                    // The tag is the only handle the test keeps: change, cancel and LookupId all
                    // take it.
                    string tag = oe.GetUniqueTag();

                    // The symbol is looked up by its RIC code.
                    Assert.True(oe.SendOrder(tag, "B1", "TEST", "C2", "D2", "DEMO", "IBM.N", "BUY", 100, 145.5, "DAY"));
                    // A new order is expected to show as PENDING and then LIVE, in that order,
                    // with the volume of 100 sent.
                    Assert.Equal("UserSubmitOrder PENDING IBM 100", Take(events));
                    Assert.Equal("UserSubmitOrder LIVE IBM 100", Take(events));
                    // ChangeOrder is only called once LookupId maps the tag to a non-empty server
                    // id.
                    Until(() => oe.LookupId(tag) != "");

                    // The field string carries volume 50, which the next two events report for
                    // IBM.
                    Assert.True(oe.ChangeOrder(tag, "20401=50"));
                    Assert.Equal("UserSubmitChange COMPLETED IBM 50", Take(events));
                    Assert.Equal("UserSubmitOrder LIVE IBM 50", Take(events));

                    Assert.True(oe.CancelOrder(tag));
                    // Only type and status are compared here; the rest of the cancel record's text
                    // is not checked.
                    Assert.StartsWith("UserSubmitCancel COMPLETED", Take(events));
                    Assert.Equal("UserSubmitOrder DELETED IBM 50", Take(events));
                    // Once the order is deleted, the tag is expected to map to an empty id again.
                    Until(() => oe.LookupId(tag) == "");
                }
                finally
                {
                    // Runs even when an assertion fails, so the entry is disconnected before the
                    // server and app are disposed.
                    oe.Disconnect(true);
                }
            }
            TestPerms.Refuse();
        }

        [Fact]
        public void ASecondOrderEntrySubmitsAndDisconnectsAndReleasesItsContext()
        {
            TestPerms.GrantAll();
            // A private static count on the internal ApiProxy.ApiContext type, read by reflection
            // before and after both entries live.
            FieldInfo references = typeof(OrderEntry).Assembly.GetType("ApiProxy.ApiContext").GetField("_num", BindingFlags.NonPublic | BindingFlags.Static);
            using (new StandInServer("apiproxy.dat"))
            using (new ClientAdapterToolkitApp())
            {
                // Taken after the server and app exist, so only references made by the entries
                // below change it.
                int before = (int)references.GetValue(null);
                // The status window is one per process: a first disconnect closes it for good.
                Assert.True(new PermittedOrderEntry().Disconnect(true));
                // Its last toolkit app gone, the toolkit signed out: the user signs in again.
                TestPerms.GrantAll();
                // Ready is called after the second grant, so this entry starts from the signed-in
                // state.
                var oe = Ready();
                string tag = oe.GetUniqueTag();
                Assert.True(oe.SendOrder(tag, "B1", "TEST", "C2", "D2", "DEMO", "IBM.N", "BUY", 100, 145.5, "DAY"));
                Until(() => oe.LookupId(tag) != "");
                Assert.True(oe.Disconnect(true));
                // The count must be back at its starting value, so neither entry's disconnect
                // leaves a context reference behind.
                Assert.Equal(before, (int)references.GetValue(null));
            }
            TestPerms.Refuse();
        }

        [Fact]
        public void AccountCancelAllTakesTheSideInAnyCase()
        {
            TestPerms.GrantAll();
            using (new StandInServer("apiproxy.dat"))
            using (var app = new ClientAdapterToolkitApp())
            using (var watch = new OrderCache(app))
            {
                var events = Watch(watch);
                var oe = Ready();
                try
                {
                    // The side is given in lower case; the one expected event is the deletion of
                    // an MSFT order of 200 that this test never submitted, so it comes from the
                    // server's own book.
                    Assert.True(oe.AccountCancelAll("B1", "TEST", "C2", "D2", "MSFT", "sell"));
                    Assert.Equal("UserSubmitOrder DELETED MSFT 200", Take(events));
                }
                finally
                {
                    oe.Disconnect(true);
                }
            }
            TestPerms.Refuse();
        }
    }
}

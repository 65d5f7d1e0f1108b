using System.Collections.Concurrent;
using System.Linq;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Deposit;
using MitaTia.Api.Domain.Order;
using MitaTia.Api.Domain.Position;
using Xunit;

namespace Program.Tests.StandIn
{
    public class OrdersTests
    {
        /// <summary>
        /// Waits up to ten seconds for the next item, so a missing event fails the test instead of
        /// hanging it.
        /// </summary>
        static T Take<T>(BlockingCollection<T> q)
        {
            T item;
            Assert.True(q.TryTake(out item, 10000));
            return item;
        }

        [Fact]
        public void AnOrderIsSubmittedGoesLiveIsChangedAndIsCancelled()
        {
            TestPerms.GrantAll();
            using (new StandInServer("orders.dat"))
            using (var app = new ClientAdapterToolkitApp())
            using (var cache = new OrderCache(app))
            {
                var events = new BlockingCollection<OrderRecord>();
                var replies = new BlockingCollection<OrderRecord[]>();
                var live = new BlockingCollection<bool>();
                cache.OnOrder += (s, e) =>
                {
                    // A response to a request arrives as one batch and is kept whole. Any other
                    // notification is split into single records, so each status step can be taken
                    // and checked in turn.
                    if (e.Response)
                        replies.Add(e.ToArray());
                    else
                        foreach (OrderRecord r in e)
                            events.Add(r);
                };
                cache.OnLive += (s, e) => live.Add(true);
                cache.Start();
                // The cache must go live first. Its first reply holds no orders, because none has
                // been submitted yet.
                Take(live);
                Assert.Empty(Take(replies));

                // Only the branch is given: the account comes from the data file's ACCOUNT rows.
                var order = new OrderBuilder(cache);
                order.SetAccount(null, "TEST", null, null);
                order.SetBuySell(OrderBuilder.BuySell.BUY);
                order.SetExpiration(OrderBuilder.Expiration.DAY);
                order.SetRoute("DEMO");
                order.SetSymbol("IBM", "NYS", OrderBuilder.SecurityType.STOCK);
                order.SetVolume(100);
                order.SetPriceMarket();
                cache.SubmitOrder(order);

                OrderRecord submit = Take(events);
                // The first event is PENDING. It carries the builder's tag and the account filled
                // in from the data file, with bank, branch, customer and deposit joined by dots.
                Assert.Equal(new[] { "UserSubmitOrder", "PENDING", order.OrderTag, "B1.TEST.C2.D2" },
                    new[] { submit.Type, submit.CurrentStatus, submit.OrderTag, string.Join(".", submit.Bank, submit.Branch, submit.Customer, submit.Deposit) });
                string id = submit.OrderId;
                // A new order's original id is its own id. The change record below points back to
                // this id.
                Assert.Equal(id, submit.OriginalOrderId);
                submit = Take(events);
                Assert.Equal(new[] { "UserSubmitOrder", "LIVE", id }, new[] { submit.Type, submit.CurrentStatus, submit.OrderId });

                var change = new ChangeBuilder(cache, submit);
                change.SetVolume(50);
                cache.SubmitChange(change);
                // The change yields a COMPLETED change record referring to the order, then the
                // order record again, still LIVE, now with volume 50.
                OrderRecord changed = Take(events);
                Assert.Equal(new[] { "UserSubmitChange", "COMPLETED", id, id, order.OrderTag },
                    new[] { changed.Type, changed.CurrentStatus, changed.RefersToId, changed.OriginalOrderId, changed.OrderTag });
                submit = Take(events);
                Assert.Equal(new object[] { "UserSubmitOrder", "LIVE", id, 50 }, new object[] { submit.Type, submit.CurrentStatus, submit.OrderId, submit.Volume });

                // The cancel is built from the change record: it refers to the order through ORIGINAL_ORDER_ID.
                cache.SubmitCancel(new CancelBuilder(changed, false));
                // The cancel completes against the same id, and the order then reports DELETED.
                OrderRecord cancel = Take(events);
                Assert.Equal(new[] { "UserSubmitCancel", "COMPLETED", id }, new[] { cancel.Type, cancel.CurrentStatus, cancel.RefersToId });
                submit = Take(events);
                Assert.Equal(new[] { "UserSubmitOrder", "DELETED", id }, new[] { submit.Type, submit.CurrentStatus, submit.OrderId });

                // A later request returns the events as they stand now.
                cache.SendRequest("ORDERS;*;20404='" + id + "'");
                Assert.Equal(new[] { "UserSubmitOrder DELETED 50" },
                    Take(replies).Select(r => string.Join(" ", r.Type, r.CurrentStatus, r.Volume)));
            }
            // Restores the no-sign-in state, so later tests start without permissions.
            TestPerms.Refuse();
        }

        [Fact]
        public void PositionAndDepositTablesGetTheirRowsOfTheAccounts()
        {
            TestPerms.GrantAll();
            using (new StandInServer("orders.dat"))
            using (var app = new ClientAdapterToolkitApp())
            using (var positions = new PositionTable(app))
            using (var deposits = new DepositTable(app))
            {
                var p = new BlockingCollection<PositionRecord[]>();
                var d = new BlockingCollection<DepositRecord[]>();
                positions.OnPosition += (s, e) => p.Add(e.ToArray());
                deposits.OnDeposit += (s, e) => d.Add(e.ToArray());
                // Each table is told its query before it starts, so the first batch it receives is
                // the account's rows.
                positions.WantData(positions.TqlForPositions());
                deposits.WantData(deposits.TqlForDeposits());
                // Both tables must report a successful start within the 30000 limit before their
                // rows are read.
                Assert.True(positions.StartAndWait(30000));
                Assert.True(deposits.StartAndWait(30000));

                // Single makes the test fail unless the first batch holds exactly one position.
                PositionRecord pos = Take(p).Single();
                Assert.Equal(new object[] { "B1", "TEST", "C2", "D2", "IBM", 1, 300.0, 144.5 },
                    new object[] { pos.Bank, pos.Branch, pos.Customer, pos.Deposit, pos.DispName, pos.AcctType, pos.Longpos, pos.AverageLong });
                DepositRecord dep = Take(d).Single();
                Assert.Equal(new object[] { "B1", "TEST", "C2", "D2", 25000.5, 18000.0 },
                    new object[] { dep.Bank, dep.Branch, dep.Customer, dep.Deposit, dep.CashBalance, dep.ExcessEq });
            }
            TestPerms.Refuse();
        }
    }
}

/*
 * Runs the RTD server class RT in-process and checks the values it pushes for position, order,
 * balance and trade topics loaded from the order server. It then checks that a cancel made by
 * another client reaches the order topic. A helper thread holds the platform's run state on for
 * the whole test, and RT's private login state is set to Ok by reflection. Callback records update
 * notifications, and Refresh fetches RefreshData after each one into a values array indexed by
 * topic id.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using CalmeVo;
using Microsoft.Office.Interop.Excel;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Domain.Order;
using Xunit;

namespace Program.Tests.ExcelAddin
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, so this test does
    /// not overlap the grid tests that also use the order server.
    /// </summary>
    [Collection("order server")]
    public class RtdServerTests
    {
        class Callback : IRTDUpdateEvent
        {
            /// <summary>
            /// Auto-reset, so notifications that arrive between two fetches wake a single WaitOne
            /// and are handled by one RefreshData call.
            /// </summary>
            public readonly AutoResetEvent Notified = new AutoResetEvent(false);

            public void UpdateNotify()
            {
                Notified.Set();
            }
        }

        /// <summary>
        /// Fetches the values on each notification, as Excel does, until the topic shows the value
        /// awaited (or 20 s pass).
        /// </summary>
        static void Refresh(RT rt, Callback callback, string[] values, int topic, string awaited)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // Stops once the topic holds the awaited value, at the deadline, or when no
            // notification arrives in the time left. The time check runs first, so the span given
            // to WaitOne is normally positive.
            while (values[topic] != awaited && DateTime.Now < end && callback.Notified.WaitOne(end - DateTime.Now))
            {
                int count = 0;
                // The result is a 2-by-count array: row 0 holds topic ids, row 1 their values, and
                // count tells how many columns are filled.
                var data = (object[,])rt.RefreshData(ref count);
                for (int j = 0; j < count; j++)
                    values[(int)data[0, j]] = string.Format("{0}", data[1, j]);
            }
        }

        [Fact]
        public void ShowsPositionOrderBalanceAndTradeTopicsFromTheOrderServerAndFollowsAnOrderChange()
        {
            // Behind the checks: the platform is started (the start state is held on another
            // thread, as the ribbon's Start holds it), and RT's own login check has passed.
            using (var started = new ManualResetEvent(false))
            using (var stop = new ManualResetEvent(false))
            {
                // Setting and clearing happen on this one thread. started makes sure the state is
                // on before RT is created, and stop keeps the thread alive until the finally
                // block.
                var holder = new Thread(() => { RunState.SetState(true); started.Set(); stop.WaitOne(); RunState.SetState(false); });
                holder.Start();
                started.WaitOne();
                try
                {
                    var rt = new RT();
                    FieldInfo login = typeof(RT).GetField("_loginState", BindingFlags.NonPublic | BindingFlags.Instance);
                    // The value is parsed against the field's own type, so the test needs no
                    // compile-time reference to that enum.
                    login.SetValue(rt, Enum.Parse(login.FieldType, "Ok"));
                    var callback = new Callback();
                    // ServerStart returns 1 for success under Excel's RTD server contract.
                    Assert.Equal(1, rt.ServerStart(callback));

                    string[][] topics =
                    {
                        new[] { "2", "20797", "B1;TEST;C2;D2", "1", "IBM" },
                        new[] { "6", "20683", "", "1", "AAL", "B" },
                        new[] { "9", "23066", "B1;TEST;C2;D2" },
                        new[] { "10", "1003", "", "1" },
                        new[] { "POSITION", "IBM" },
                    };
                    // Topic ids are the array indexes, so values[id] later lines up with
                    // topics[id].
                    for (int id = 0; id < topics.Length; id++)
                    {
                        Array strings = topics[id];
                        bool getNew = true;
                        // Each of the first four recognized topics answers with the start data...
                        // placeholder; the POSITION topic is not a form RT accepts and answers
                        // with unknown topic.
                        Assert.Equal(id == 4 ? "unknown topic" : "start data...", rt.ConnectData(id, ref strings, ref getNew));
                    }

                    // Once the timer finds everything started, the cache is loaded from the order
                    // server (apiproxy.dat) through ApiProxy.OrderRtd and every topic is sent again.
                    var values = new string[topics.Length];
                    // Waiting for topic 0, the IBM position, to reach 300 gives the other topics
                    // time to arrive too.
                    Refresh(rt, callback, values, 0, "300");
                    Assert.Equal(new[] { "300", "PENDING", "18000", "IBM", "unknown topic" }, values);

                    // Another client cancels the AAL order: the server's event reaches its cell.
                    using (var app = new ClientAdapterToolkitApp())
                    using (var orders = new OrderCache(app))
                    {
                        var snapshot = new BlockingCollection<OrderRecord[]>();
                        // Only response blocks are queued. The first one is the snapshot, and the
                        // cancel takes order SO3 from it.
                        orders.OnOrder += (s, e) => { if (e.Response) snapshot.Add(e.ToArray()); };
                        orders.Start();
                        OrderRecord[] rows;
                        Assert.True(snapshot.TryTake(out rows, 10000));
                        orders.SubmitCancel(new CancelBuilder(rows.Single(r => r.OrderId == "SO3"), true));
                        // Waits until topic 1, the AAL order, turns DELETED.
                        Refresh(rt, callback, values, 1, "DELETED");
                    }
                    Assert.Equal(new[] { "300", "DELETED", "18000", "IBM", "unknown topic" }, values);

                    // Every topic is disconnected before ServerTerminate, as Excel does when it
                    // lets go of the server.
                    for (int id = 0; id < topics.Length; id++)
                        rt.DisconnectData(id);
                    rt.ServerTerminate();
                }
                finally
                {
                    // Setting stop lets the holder clear the run state, and Join waits for that
                    // before the test ends.
                    stop.Set();
                    holder.Join();
                }
            }
        }
    }
}

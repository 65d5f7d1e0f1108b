using System;
using System.Reflection;
using System.Threading;
using CalmeVo;
using CalmeVo.Cache;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace Program.Tests.ExcelAddin
{
    public class RtdServerTests
    {
        class Callback : IRTDUpdateEvent
        {
            public readonly AutoResetEvent Notified = new AutoResetEvent(false);

            public void UpdateNotify()
            {
                Notified.Set();
            }
        }

        /// <summary>
        /// Fetches the values on each notification, as Excel does, until the first topic shows the
        /// value awaited (or 10 s pass).
        /// </summary>
        static void Refresh(RT rt, Callback callback, string[] values, string awaited)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (values[0] != awaited && DateTime.Now < end && callback.Notified.WaitOne(end - DateTime.Now))
            {
                int count = 0;
                var data = (object[,])rt.RefreshData(ref count);
                for (int j = 0; j < count; j++)
                    values[(int)data[0, j]] = string.Format("{0}", data[1, j]);
            }
        }

        [Fact]
        public void AnswersPositionOrderAndBalanceTopicsFromItsCacheAndAMalformedTopicAsUnknown()
        {
            DataCache.Start();
            DataCache.Instance.GetPositionBook("DEMO,TEST,C100,D1").AddItem(new Position("IBM", 100, 145.25));
            DataCache.Instance.OrderBook.AddItem(new Order("IBM", "093000-000", "LIVE", 0, 0, "A1", 100, 145.25, "BUY", "UserSubmitOrder", "DEMO,TEST,C100,D1"));
            DataCache.Instance.BalanceBook.AddItem(new Balance("DEMO;TEST;C100;D1", 35500));

            // Behind the checks: the platform is started (the start state is held on another
            // thread, as the ribbon's Start holds it), and RT's own login check has passed.
            using (var started = new ManualResetEvent(false))
            using (var stop = new ManualResetEvent(false))
            {
                var holder = new Thread(() => { RunState.SetState(true); started.Set(); stop.WaitOne(); RunState.SetState(false); });
                holder.Start();
                started.WaitOne();
                try
                {
                    var rt = new RT();
                    FieldInfo login = typeof(RT).GetField("_loginState", BindingFlags.NonPublic | BindingFlags.Instance);
                    login.SetValue(rt, Enum.Parse(login.FieldType, "Ok"));
                    var callback = new Callback();
                    Assert.Equal(1, rt.ServerStart(callback));

                    string[][] topics =
                    {
                        new[] { "2", "20797", "DEMO;TEST;C100;D1", "1", "IBM" },
                        new[] { "6", "20683", "", "1", "IBM", "B" },
                        new[] { "9", "23066", "DEMO;TEST;C100;D1" },
                        new[] { "POSITION", "IBM" },
                    };
                    for (int id = 0; id < topics.Length; id++)
                    {
                        Array strings = topics[id];
                        bool getNew = true;
                        Assert.Equal(id == 3 ? "unknown topic" : "start data...", rt.ConnectData(id, ref strings, ref getNew));
                    }

                    // Once the timer finds everything started, every topic is sent again; later,
                    // a change in the cache is sent for the topics it touches.
                    var values = new string[topics.Length];
                    Refresh(rt, callback, values, "100");
                    Assert.Equal(new[] { "100", "LIVE", "35500", "unknown topic" }, values);
                    DataCache.Instance.GetPositionBook("DEMO,TEST,C100,D1").AddItem(new Position("IBM", 200, 145.10));
                    Refresh(rt, callback, values, "200");
                    Assert.Equal(new[] { "200", "LIVE", "35500", "unknown topic" }, values);

                    for (int id = 0; id < topics.Length; id++)
                        rt.DisconnectData(id);
                    rt.ServerTerminate();
                }
                finally
                {
                    stop.Set();
                    holder.Join();
                }
            }
        }
    }
}

// Does the host's part for ApiProxy (010): as Excel does, it creates the RTD server
// ApiProxy.OrderRtd, starts it with its own callback, connects an order, a position, a balance and a
// status topic and refreshes them when notified; as VBA does, it creates ApiProxy.RtdControl and
// ApiProxy.OrderEntry and calls their methods. It prints what it gets, refusals included.

using System;
using System.Threading;
using ApiProxy;
using Microsoft.Office.Interop.Excel;

namespace ApiProxyHost
{
    /// <summary>
    /// The server receives this callback in ServerStart. UpdateNotify only sets an event, which
    /// wakes the main thread waiting in the refresh loop.
    /// </summary>
    class UpdateEvent : IRTDUpdateEvent
    {
        /// <summary>
        /// As an AutoResetEvent, it wakes one wait and then resets, so several notifications
        /// arriving before a wait produce a single wake-up.
        /// </summary>
        public readonly AutoResetEvent Notified = new AutoResetEvent(false);

        public void UpdateNotify()
        {
            Notified.Set();
        }
    }

    static class Program
    {
        static void Main()
        {
            // Excel: =RTD("ApiProxy.OrderRtd",,type,fields,rows,sort,filter)
            IRtdServer rtd = new OrderRtd();
            var callback = new UpdateEvent();
            Console.WriteLine("ServerStart: {0}", rtd.ServerStart(callback));

            // Each array becomes the strings of one ConnectData call. The last array is shorter
            // than the others.
            string[][] topics =
            {
                new[] { "20", "1003,20677,20401,20403,20683,20692", "1-3", "!20401", "20683=LIVE" },
                new[] { "21", "10,1003,20797,8107", "1-3", "1003", "10=1,*" },
                new[] { "22", "10,23066", "1-2", "10", "" },
                new[] { "20", "1,2" },
            };
            // The topic id is the array index, so ids run from 0 to 3.
            for (int id = 0; id < topics.Length; id++)
            {
                // ConnectData takes the strings as a ref Array, so the string[] is passed through
                // a variable of that type.
                Array strings = topics[id];
                bool getNew = true;
                Console.WriteLine("ConnectData {0} [{1}]: {2}", id, string.Join("|", topics[id]), rtd.ConnectData(id, ref strings, ref getNew));
            }

            // Refresh on each notification until the values settle (or 10 s pass).
            DateTime end = DateTime.Now.AddSeconds(10);
            // Each wait is given only the time left until the deadline. The loop ends when the
            // deadline passes or a wait times out.
            while (DateTime.Now < end && callback.Notified.WaitOne(end - DateTime.Now))
            {
                int count = 0;
                // The result has two rows: row 0 holds topic ids and row 1 their values, one
                // column per changed topic. For example, with count 2, values[0,1] is the id of
                // the second topic.
                var values = (object[,])rtd.RefreshData(ref count);
                for (int j = 0; j < count; j++)
                    Console.WriteLine("RefreshData topic {0}: {1}", values[0, j], values[1, j]);
                // Only the first returned value is tested: the loop stops once it is neither
                // "start data..." nor "login".
                if (count > 0 && !("start data...".Equals(values[1, 0]) || "login".Equals(values[1, 0])))
                    break;
            }

            // VBA: Set c = CreateObject("ApiProxy.RtdControl")
            var control = new RtdControl();
            Console.WriteLine("RtdControl.Start: {0} {1}", control.Start(true, true), control.LastError());
            Console.WriteLine("RtdControl.SetUpdateInterval(500): {0}", control.SetUpdateInterval(500));
            Console.WriteLine("RtdControl.ForceUpdate: {0}", control.ForceUpdate());
            Console.WriteLine("RtdControl.Stop: {0}", control.Stop());
            // Start is called again after Stop, so the output shows whether the control can be
            // restarted.
            Console.WriteLine("RtdControl.Start: {0}", control.Start(true, true));

            // VBA: Set oe = CreateObject("ApiProxy.OrderEntry")
            try
            {
                // An exception from the constructor or any call below is printed as a refusal, and
                // the rest of this block is skipped.
                var oe = new OrderEntry();
                Console.WriteLine("OrderEntry.IsReady: {0}", oe.IsReady);
                Console.WriteLine("RtdControl.AttachOrderEntry: {0}", control.AttachOrderEntry(oe));
                Console.Write("OrderEntry.GetAccounts: {0}", oe.GetAccounts());
                string tag = oe.GetUniqueTag();
                // Through Try, an exception from the call prints as its message instead of ending
                // the block. LookupId runs one second after the send.
                Console.WriteLine("OrderEntry.SendOrder {0}: {1}", tag, Try(() => oe.SendOrder(tag, "1", "2", "3", "4", "DEMO", "IBM", "BUY", 100, 150.25, "DAY")));
                Thread.Sleep(1000);
                Console.WriteLine("OrderEntry.LookupId: {0}", oe.LookupId(tag));
                Console.WriteLine("OrderEntry.ChangeOrder: {0}", Try(() => oe.ChangeOrder(tag, "20401=200")));
                Console.WriteLine("OrderEntry.CancelOrder: {0}", Try(() => oe.CancelOrder(tag)));
                Console.WriteLine("OrderEntry.Disconnect: {0}", oe.Disconnect(true));
            }
            catch (Exception e)
            {
                Console.WriteLine("OrderEntry refused: {0}", e.Message);
            }

            rtd.ServerTerminate();
            // Environment.Exit ends the process even if threads started by the server are still
            // running.
            Environment.Exit(0);
        }

        /// <summary>
        /// Turns the call's bool result, or its exception's message, into text.
        /// </summary>
        static string Try(Func<bool> call)
        {
            try
            {
                return call().ToString();
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ApiProxy;
using ApiProxy.Entry;
using CalmeVo;
using MitaTia.Api.ClientAdapter;
using Program.Tests.StandIn;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Program.Tests.ExcelAddin
{
    public class OrderListTests
    {
        /// <summary>
        /// An order entry whose MITATIA/ORDERENTRYSCRIPTING and MITATIAFOREXCEL/PERMIT permissions
        /// are granted; its book is the real one, without the status window (of which a process
        /// has only one).
        /// </summary>
        class PermittedOrderEntry : OrderEntry
        {
            public override bool Connect()
            {
                Book = new EntryBook();
                return true;
            }

            protected override List<string> GetAppPerm(string app, string module)
            {
                return new List<string> { "YES" };
            }
        }

        static readonly string[] Schema = { "20692", "3", "20677", "20401", "1003", "20680", "20403", "20678", "20681", "7", "20404" };

        /// <summary>
        /// An order-entry grid as the Orders button writes it (the field ids in row 2, the orders
        /// from row 3), with the rows the user filled in.
        /// </summary>
        static Excel.Worksheet Grid(params string[][] rows)
        {
            var sh = (Excel.Worksheet)new Excel.Application().ActiveSheet;
            foreach (var row in new[] { Schema }.Concat(rows).Select((cells, i) => new { cells, r = i + 2 }))
            {
                for (int c = 0; c < row.cells.Length; c++)
                    sh.Cells[row.r, c + 1].Value = row.cells[c];
                if (row.r > 2)
                    sh.Cells[row.r, 11].Formula = string.Format("=IFERROR(RtApiOrdByTag(A{0},\"20404\"),\"\")", row.r);
            }
            return sh;
        }

        [Fact]
        public void ReadRangeReadsTheActiveRowsAndRefusesARowThatFailsValidation()
        {
            Excel.Worksheet sh = Grid(
                new[] { "093000-000", "YES", "BUY", "100", "IBM", "Limit", "145.25", "DAY", "DEMO", "B1;TEST;C2;D2" },
                new[] { "093000-001", "NO", "BUY", "1", "F", "Market", "", "DAY", "DEMO", "B1;TEST;C2;D2" },
                new[] { "093000-002", "YES", "SELL", "50", "IBM", "Market", "", "DAY", "DEMO", "B1;MAIN;C1;D1" });
            var list = new OrderList();
            Assert.True(list.ReadRange(sh.Cells[2, 1], sh.Cells[3, 1], null, false));
            Assert.Equal(2, list.NumOrders());

            // A row whose account has three parts stops the whole read.
            sh.Cells[6, 1].Value = "093000-003";
            sh.Cells[6, 2].Value = "YES";
            sh.Cells[6, 10].Value = "B1;TEST;C2";
            var again = new OrderList();
            Assert.False(again.ReadRange(sh.Cells[2, 1], sh.Cells[3, 1], null, false));
            Assert.Equal(0, again.NumOrders());
            var order = new SubmitOrder();
            order.Init(new MySheet(sh), 6, 1, Schema.Select(int.Parse).ToList());
            Assert.False(order.Validate());
            Assert.Equal("Account should have form B,B,C,D", order.Error);
        }

        [Fact]
        public void SendOrdersSendsTheActiveRowsThroughOrderEntryAndTheServerReportsThem()
        {
            TestPerms.GrantAll();
            FieldInfo orderEntry = typeof(ComFactoryUtil).GetField("_orderEntry", BindingFlags.NonPublic | BindingFlags.Static);
            // The process's toolkit app: order entries share it (earlier tests may have left their
            // shared reference to one that is gone).
            using (new StandInServer("apiproxy.dat"))
            using (new ClientAdapterToolkitApp())
            {
                var oe = new PermittedOrderEntry();
                orderEntry.SetValue(null, oe);
                var close = new System.Windows.Forms.Timer { Interval = 5000 };
                try
                {
                    FieldInfo authenticated = typeof(OrderEntry).GetField("_userAuthenticated", BindingFlags.NonPublic | BindingFlags.Instance);
                    Assert.True(SpinWait.SpinUntil(() => oe.IsReady && (bool)authenticated.GetValue(oe), 10000));
                    string tag = OrderList.MakeTag(DateTime.Now, 0);
                    Excel.Worksheet sh = Grid(new[] { tag, "YES", "BUY", "100", "IBM.N", "Limit", "145.25", "DAY", "DEMO", "B1;TEST;C2;D2" });
                    var list = new OrderList();
                    Assert.True(list.ReadRange(sh.Cells[2, 1], sh.Cells[3, 1], null, true));
                    // A refusal shows a message box; it is closed, so the send then fails the test.
                    close.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close(); };
                    close.Start();

                    Assert.True(list.SendOrders("", true, true, true, true));

                    // The server's order event gives the order its id.
                    Assert.True(SpinWait.SpinUntil(() => oe.LookupId(tag) != "", 10000));
                }
                finally
                {
                    close.Dispose();
                    orderEntry.SetValue(null, null);
                    oe.Disconnect(true);
                    TestPerms.Refuse();
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using ApiProxy;
using Microsoft.Office.Interop.Excel;
using Program.Tests.StandIn;
using Xunit;

namespace Program.Tests.ApiProxy
{
    /// <summary>
    /// The RTD server driven as Excel drives it, over the shared order server. Its data cache is one
    /// per process, so the tests share one RTD server.
    /// </summary>
    [Collection("order server")]
    public class OrderRtdTests : IClassFixture<OrderRtdTests.Excel>
    {
        public class Excel : IRTDUpdateEvent, IDisposable
        {
            readonly OrderRtd _rtd = new OrderRtd();
            readonly AutoResetEvent _notified = new AutoResetEvent(false);
            readonly Dictionary<int, string> _values = new Dictionary<int, string>();

            public Excel()
            {
                _rtd.ServerStart(this);
            }

            public void UpdateNotify()
            {
                _notified.Set();
            }

            public void Connect(int topicId, params string[] strings)
            {
                Array a = strings;
                bool getNew = true;
                _values[topicId] = (string)_rtd.ConnectData(topicId, ref a, ref getNew);
            }

            /// <summary>
            /// Refreshes on each notification until the topic shows the value (or 20 s pass).
            /// </summary>
            public void Shows(int topicId, string value)
            {
                for (DateTime end = DateTime.Now.AddSeconds(20); _values[topicId] != value && DateTime.Now < end; )
                {
                    _notified.WaitOne(500);
                    int count = 0;
                    var values = (object[,])_rtd.RefreshData(ref count);
                    for (int j = 0; j < count; j++)
                        _values[(int)values[0, j]] = (string)values[1, j];
                }
                Assert.Equal(value, _values[topicId]);
            }

            public void Dispose()
            {
                _rtd.ServerTerminate();
            }
        }

        readonly Excel _excel;

        public OrderRtdTests(Excel excel)
        {
            _excel = excel;
        }

        [Fact]
        public void OrderPositionAndBalanceTopicsShowTheirRowsFilteredAndSorted()
        {
            // =RTD("ApiProxy.OrderRtd",,type,fields,rows,sort,filter); "!" sorts descending, "*" is a prefix.
            _excel.Connect(1, "20", "20404,1003,20401", "1-3", "!20401", "20683=LIVE");
            _excel.Connect(2, "21", "10,1003,20797,8107", "1-2", "!1003", "10=B1,TEST*");
            _excel.Connect(3, "22", "10,40052", "1-2", "!40052", "10=B1*");

            // Rows and fields are joined by tabs; a missing row shows the fields' defaults.
            _excel.Shows(1, "SO2\tMSFT\ti!200\tSO1\tIBM\ti!100\t\t\ti!0");
            _excel.Shows(2, "B1,TEST,C2,D2\tMSFT\tf!100\tf!370\tB1,TEST,C2,D2\tIBM\tf!300\tf!144.5");
            _excel.Shows(3, "B1,TEST,C2,D2\tf!25000.5\tB1,MAIN,C1,D1\tf!1000");
        }

        [Fact]
        public void RtdControlStopAndStartShowInTheStatusTopic()
        {
            var control = new RtdControl();
            _excel.Connect(4, "20", "1");
            _excel.Shows(4, "OK");

            Assert.True(control.Stop());
            _excel.Shows(4, "Stopped");
            Assert.True(control.Start(true, true));
            _excel.Shows(4, "OK");
        }
    }
}

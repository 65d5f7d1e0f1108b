/*
 * Feeds order events straight into an OrderBook, with no connection, and checks how it groups
 * them. Events that refer to an order through REFERS_TO_ID are filed under that order as changes,
 * executions or cancels. Repeated ids update what was stored, and an event for an order the book
 * does not hold is dropped. Book exposes the protected order-cache handler, so a test can hand it
 * a block of rows as if the ORDERS topic had sent them.
 */
using System;
using System.IO;
using System.Linq;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using Xunit;

namespace Program.Tests.Domain
{
    public class OrderBookTests : IDisposable
    {
        /// <summary>
        /// The application an OrderBook is made under; these tests start no connection.
        /// </summary>
        sealed class NoServerApp : ToolkitApp
        {
            /// <summary>
            /// Both lookups throw, so any attempt by the book to reach a server fails the test at
            /// once.
            /// </summary>
            internal override Connection GetConnection(string machine, string service, string topic) { throw new NotSupportedException(); }
            public override AsyncQuery GetAsyncQuery(string machine, string service, string topic, IAsyncThreading threadModel = null) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Takes order blocks the way its order cache hands on the ORDERS updates.
        /// </summary>
        sealed class Book : OrderBook
        {
            public void Deliver(params Row[] rows)
            {
                OrderCache_OnOrder(m_orderCache, new DataEventArgs<OrderRecord>(new DataBlock(rows), false, "ORDERS;*;"));
            }
        }

        readonly NoServerApp _app = new NoServerApp();
        readonly Book _book;

        public OrderBookTests()
        {
            // Log output goes to TextWriter.Null, so the book writes nothing during the tests.
            _book = new Book { LogStream = TextWriter.Null };
        }

        /// <summary>
        /// The book is disposed before the application it was made under.
        /// </summary>
        public void Dispose()
        {
            _book.Dispose();
            TestPerms.Refuse();
            _app.Dispose();
        }

        /// <summary>
        /// Every event names O1 as its original order. A price is stored in cents by truncating
        /// price times 100, so 10.00 becomes 1000.
        /// </summary>
        static Row Event(string type, string orderId, string refersTo, string status, int volume, decimal? price = null)
        {
            var fields = new[]
            {
                new Field("TYPE", FieldType.StringScalar, type), new Field("ORDER_ID", FieldType.StringScalar, orderId),
                new Field("ORIGINAL_ORDER_ID", FieldType.StringScalar, "O1"), new Field("REFERS_TO_ID", FieldType.StringScalar, refersTo),
                new Field("CURRENT_STATUS", FieldType.StringScalar, status), new Field("VOLUME", FieldType.IntScalar, volume),
            };
            if (price != null)
                fields = fields.Concat(new[] { new Field("PRICE", FieldType.PriceScalar, new Price((int)(price * 100), Basecode.Cents)) }).ToArray();
            return new Row(fields);
        }

        [Fact]
        public void SubmitChangeExecutionAndCancelAreBookedOnTheirOrder()
        {
            // All four events arrive in one block; C1, T1 and X1 refer to O1, so the book holds a
            // single order.
            _book.Deliver(
                Event("UserSubmitOrder", "O1", "", "LIVE", 1000),
                Event("UserSubmitChange", "C1", "O1", "PENDING", 800),
                Event("ExchangeTradeOrder", "T1", "O1", "COMPLETED", 300, 10.00m),
                Event("UserSubmitCancel", "X1", "O1", "PENDING", 0));

            OrderBook.BookOrder o;
            Assert.True(_book.FindOrder("O1", out o));
            Assert.Single(_book.Orders);
            Assert.Equal(new[] { "C1" }, o.ChangeOrders.Select(r => r.OrderId));
            Assert.Equal(new[] { "T1" }, o.Executions.Select(r => r.OrderId));
            Assert.Equal(new[] { "X1" }, o.CancelOrders.Select(r => r.OrderId));
            Assert.Equal(new[] { "O1", "C1", "T1", "X1" }, o.OrderHistory.Select(r => r.OrderId));
            // Only the trade counts toward volume: 300 executed of the 1000 ordered leaves 700,
            // with the pending change to 800 not applied. The single fill at 10.00 is the average
            // price.
            Assert.Equal(300, o.ExecutedVolume);
            Assert.Equal(700, o.RemainingVolume);
            Assert.Equal(10.00m, o.AveragePrice);
            // The change and the cancel are still PENDING, which sets the flag.
            Assert.True(o.IsChangeOrCancelPending);
        }

        [Fact]
        public void RepeatsAreMergedAndAnEventForAnUnknownOrderIsSkipped()
        {
            _book.Deliver(
                Event("UserSubmitOrder", "O1", "", "LIVE", 1000),
                Event("UserSubmitChange", "C1", "O1", "PENDING", 800));
            // T9 refers to O9, which the book never received, so it is skipped; C1 and O1 arrive
            // again with new statuses.
            _book.Deliver(
                Event("ExchangeTradeOrder", "T9", "O9", "COMPLETED", 300, 10.00m),
                Event("UserSubmitChange", "C1", "O1", "LIVE", 800),
                Event("UserSubmitOrder", "O1", "", "COMPLETED", 1000));

            OrderBook.BookOrder o;
            Assert.True(_book.FindOrder("O1", out o));
            Assert.Single(_book.Orders);
            // The repeats update the stored records instead of adding entries, so the history
            // keeps two items and nothing is left pending.
            Assert.Equal("COMPLETED", o.Order.CurrentStatus);
            Assert.Equal("LIVE", o.ChangeOrders.Single().CurrentStatus);
            Assert.Empty(o.Executions);
            Assert.Equal(new[] { "O1", "C1" }, o.OrderHistory.Select(r => r.OrderId));
            Assert.False(o.IsChangeOrCancelPending);
        }
    }
}

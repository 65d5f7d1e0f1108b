/*
 * Checks the rows the order builders produce for a new order, a change, a cancel and a cancel-all,
 * each compared with the exact set of fields it must contain. Order builds a complete limit order
 * with one step optionally left out, which shows that reading Row on an incomplete order throws.
 * Live gives the server's record of a live order, which the change and cancel builders start from.
 * AccountsCache implements the order cache with only the account list working; its other
 * operations throw or do nothing. SetAccount uses that list to complete a partly given account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using MitaTia.Api.Domain.XPerms;
using Xunit;

namespace Program.Tests.Domain
{
    public class OrderBuilderTests
    {
        /// <summary>
        /// An order cache that only holds the XPerms accounts the builders look accounts up in.
        /// </summary>
        sealed class AccountsCache : IOrderCache
        {
            readonly List<XPermsAccountsRecord> _accounts;

            /// <summary>
            /// Each string holds the bank, branch, customer and deposit joined by commas, and gives
            /// one account record.
            /// </summary>
            public AccountsCache(params string[] bbcds)
            {
                _accounts = bbcds.Select(s => s.Split(',')).Select(p => new XPermsAccountsRecord(new Row(
                    new Field("BANK", FieldType.StringScalar, p[0]), new Field("BRANCH", FieldType.StringScalar, p[1]),
                    new Field("CUSTOMER", FieldType.StringScalar, p[2]), new Field("DEPOSIT", FieldType.StringScalar, p[3])))).ToList();
            }

            /// <summary>
            /// A copy is returned, so a caller cannot change the list the cache holds.
            /// </summary>
            public List<XPermsAccountsRecord> GetXPermsAccountsRecords() { return new List<XPermsAccountsRecord>(_accounts); }

            public event EventHandler<EventArgs> OnLive;
            public event EventHandler<EventArgs> OnDead;
            public event EventHandler<DataEventArgs<OrderRecord>> OnOrder;
            public event EventHandler<AckEventArgs> OnAck;
            public bool OnlyForSending { get; set; }
            public bool OnlyRequestLiveOrPending { get; set; }
            public bool OnlyRequestSubmits { get; set; }
            public bool OnlyAdvise { get; set; }
            public double TimeoutInterval { get { return 0; } }
            public double ReconnectInterval { get { return 0; } }
            public void Start() { throw new NotSupportedException(); }
            public void SubmitOrder(IOrderBuilder bld) { throw new NotSupportedException(); }
            public void SubmitCancel(CancelBuilder bld) { throw new NotSupportedException(); }
            public void SubmitSeedSecurityCacheMessage(SeedSecurityCacheBuilder bld) { throw new NotSupportedException(); }
            public void SubmitCancel(CancelAllBuilder bld) { throw new NotSupportedException(); }
            public void SubmitChange(ChangeBuilder bld) { throw new NotSupportedException(); }
            public List<string> GetAllAccounts() { throw new NotSupportedException(); }
            public void SendRequest(string sTQL) { throw new NotSupportedException(); }
            public void SendStartUpRequest() { throw new NotSupportedException(); }
            public void SendStartUpAdvise() { throw new NotSupportedException(); }
            public void ReQuery() { throw new NotSupportedException(); }
            public void SetUserToken(string glx2) { throw new NotSupportedException(); }
            public void SetMachine(string machine) { throw new NotSupportedException(); }
        }

        static readonly Price Limit = new Price(15025, Basecode.Cents);

        /// <summary>
        /// Turns a row into a name-to-value map. The comparisons below then require the exact set
        /// of fields, no more and no fewer, and a duplicate name would throw here.
        /// </summary>
        static Dictionary<string, object> Fields(Row row)
        {
            return row.Cast<IField>().ToDictionary(f => f.Name, f => Field.Value(f));
        }

        /// <summary>A complete limit order, less the one step named by omit.</summary>
        static OrderBuilder Order(string omit = null)
        {
            // The account cache is empty, so a fully given account must not need a matching
            // account record.
            var b = new OrderBuilder(new AccountsCache());
            if (omit != "account") b.SetAccount("B1", "BR1", "C1", "D1");
            b.SetSymbol("IBM", "NYSE", OrderBuilder.SecurityType.STOCK);
            if (omit != "side") b.SetBuySell(OrderBuilder.BuySell.BUY);
            if (omit != "volume") b.SetVolume(100);
            b.SetPriceLimit(Limit);
            b.SetExpiration(OrderBuilder.Expiration.DAY);
            b.SetRoute("DEMO");
            return b;
        }

        /// <summary>The live order as the server reports it.</summary>
        static OrderRecord Live()
        {
            return new OrderRecord(new Row(
                new Field("TYPE", FieldType.StringScalar, "UserSubmitOrder"), new Field("ORDER_ID", FieldType.StringScalar, "O1"),
                new Field("ORIGINAL_ORDER_ID", FieldType.StringScalar, "O1"), new Field("CURRENT_STATUS", FieldType.StringScalar, "LIVE"),
                new Field("ORDER_TAG", FieldType.StringScalar, "TAG-1"), new Field("DISP_NAME", FieldType.StringScalar, "IBM"),
                new Field("STYP", FieldType.IntScalar, 1), new Field("BUYORSELL", FieldType.StringScalar, "BUY"),
                new Field("VOLUME", FieldType.IntScalar, 100), new Field("PRICE", FieldType.PriceScalar, Limit),
                new Field("EXIT_VEHICLE", FieldType.StringScalar, "DEMO")));
        }

        [Fact]
        public void ASubmitRowCarriesTheWholeOrder()
        {
            OrderBuilder b = Order();

            // The builder generates the tag: eight digits, four digits and at least six digits,
            // joined by hyphens.
            Assert.Matches(@"^\d{8}-\d{4}-\d{6,}$", b.OrderTag);
            // Besides the values that were set, the row carries defaults: account type 1, STYP 1
            // for the stock security type, and AsEntered for both volume type and price type.
            Assert.Equal(new Dictionary<string, object>
            {
                { "ORDER_TAG", b.OrderTag }, { "TYPE", "UserSubmitOrder" },
                { "BANK", "B1" }, { "BRANCH", "BR1" }, { "CUSTOMER", "C1" }, { "DEPOSIT", "D1" }, { "ACCT_TYPE", 1 },
                { "DISP_NAME", "IBM" }, { "EXCHANGE", "NYSE" }, { "STYP", 1 }, { "BUYORSELL", "BUY" },
                { "VOLUME", 100 }, { "VOLUME_TYPE", "AsEntered" }, { "PRICE_TYPE", "AsEntered" }, { "PRICE", Limit },
                { "GOOD_UNTIL", "DAY" }, { "EXIT_VEHICLE", "DEMO" },
            }, Fields(b.Row));
        }

        [Fact]
        public void AChangeRowResendsTheOrderWithTheChangeAndRefersToIt()
        {
            // The change starts from the live record. It keeps the record's tag, refers to its
            // order id, and resends symbol, side, price and route with the new volume of 200. The
            // record's order id, original id and status are not copied.
            var chg = new ChangeBuilder(null, Live());
            chg.SetVolume(200);

            Assert.Equal(new Dictionary<string, object>
            {
                { "TYPE", "UserSubmitChange" }, { "REFERS_TO_ID", "O1" }, { "ORDER_TAG", "TAG-1" },
                { "DISP_NAME", "IBM" }, { "STYP", 1 }, { "BUYORSELL", "BUY" }, { "VOLUME", 200 }, { "VOLUME_TYPE", "AsEntered" },
                { "PRICE", Limit }, { "EXIT_VEHICLE", "DEMO" },
            }, Fields(chg.Row));
        }

        [Fact]
        public void ACancelRowNamesTheOrderItCancels()
        {
            // A cancel carries only what identifies the order and its route; side, volume and
            // price are left out.
            Assert.Equal(new Dictionary<string, object>
            {
                { "TYPE", "UserSubmitCancel" }, { "REFERS_TO_ID", "O1" }, { "ORDER_TAG", "TAG-1" },
                { "DISP_NAME", "IBM" }, { "STYP", 1 }, { "EXIT_VEHICLE", "DEMO" },
            }, Fields(new CancelBuilder(Live()).Row));
        }

        [Fact]
        public void ACancelAllRowNamesTheAccountAndItsFilters()
        {
            // A null symbol becomes an empty DISP_NAME, while the side filter is passed on as
            // given.
            Assert.Equal(new Dictionary<string, object>
            {
                { "TYPE", "UserSubmitCancelAll" }, { "BANK", "B1" }, { "BRANCH", "BR1" }, { "CUSTOMER", "C1" }, { "DEPOSIT", "D1" },
                { "DISP_NAME", "" }, { "BUYORSELL", "SELL" },
            }, Fields(new CancelAllBuilder("B1", "BR1", "C1", "D1", null, "SELL").Row));
        }

        [Fact]
        public void AnIncompleteOrderIsRefused()
        {
            // Reading Row checks that the order is complete and names the missing piece, while a
            // zero volume is refused as soon as it is set.
            Assert.Equal("Account not set", Assert.Throws<OrderBuilderException>(() => Order("account").Row).Message);
            Assert.Equal("BuyOrSell not set", Assert.Throws<OrderBuilderException>(() => Order("side").Row).Message);
            Assert.Equal("Volume not set", Assert.Throws<OrderBuilderException>(() => Order("volume").Row).Message);
            Assert.Throws<OrderBuilderException>(() => Order().SetVolume(0));

            // A change cannot be built on a cancel record, a cancel needs the order's route, and a
            // cancel-all needs a bank.
            OrderRecord cancel = Live();
            cancel.Type = "UserSubmitCancel";
            Assert.Throws<OrderBuilderException>(() => new ChangeBuilder(null, cancel));
            OrderRecord noRoute = Live();
            noRoute.ExitVehicle = null;
            Assert.Throws<ArgumentException>(() => new CancelBuilder(noRoute));
            Assert.Throws<ArgumentException>(() => new CancelAllBuilder("", "BR1", "C1", "D1", "IBM", "BUY"));
        }

        [Fact]
        public void AnAccountNotFullyGivenIsTakenFromTheXPermsAccounts()
        {
            var b = new OrderBuilder(new AccountsCache("B1,BR1,C1,D1", "B1,BR2,C2,D2"));
            Field f;

            // Only the branch is given, and the one XPerms account on BR2 supplies the other
            // parts, so the deposit becomes D2.
            b.SetAccount(null, "BR2", null, null);
            b.Get("DEPOSIT", out f);
            Assert.Equal("D2", f.StringValue);

            // Star and empty parts are looked up the same way as null ones, here by deposit, which
            // gives branch BR2; MarginLong sets ACCT_TYPE to 2.
            b.SetAccount("*", "", "*", "D2", OrderBuilder.AccountType.MarginLong);
            b.Get("BRANCH", out f);
            Assert.Equal("BR2", f.StringValue);
            b.Get("ACCT_TYPE", out f);
            Assert.Equal(2, f.IntValue);

            // SetAccount throws with this message when no XPerms account matches the given parts.
            Assert.Equal("no account found", Assert.Throws<OrderBuilderException>(() => b.SetAccount("B1", "BR9", null, null)).Message);
        }
    }
}

// Stand-in server: the order and account service ACCOUNT_GATEWAY/ORDER. Its tables from the data
// file (ACCOUNT, POSITION, DEPOSIT ...) are served as MarketData serves its tables. ORDERS is the
// server's order book, shared by all connections: it starts with the data file's ORDERS rows and
// keeps the latest row of each ORDER_ID.
//
// A poke on ORDERS is acked and turned into order events. Each event row is the row sent, with
// ORDER_ID, ORIGINAL_ORDER_ID (the order it belongs to), REFERS_TO_ID, CURRENT_STATUS and
// TIME_STAMP set and the rest (ORDER_TAG ...) echoed:
//   UserSubmitOrder, UserSubmitStagedOrder  a new order, PENDING; LIVE one update interval later,
//     unless its ORDER_FLAGS ask for a claim: it then waits for a UserClaimStagedOrder.
//   UserSubmitCompoundOrder  the same; the submit rows after it in the poke are its legs
//     (LINKED_ORDER_ID = its ORDER_ID).
//   UserSubmitChange  COMPLETED, and the fields it sends are written into the LIVE or PENDING order
//     whose ORDER_ID it refers to.
//   UserSubmitCancel  COMPLETED, and the LIVE or PENDING order it refers to (its ORIGINAL_ORDER_ID)
//     goes DELETED with its legs.
//   UserSubmitCancelAll  COMPLETED, and every LIVE or PENDING order of its BANK, BRANCH, CUSTOMER
//     and DEPOSIT (and of its DISP_NAME and BUYORSELL where these are not empty) goes DELETED.
//   UserClaimStagedOrder  COMPLETED, and the PENDING order it refers to goes LIVE.
// A change, cancel or claim that finds no such order is DELETED. A poke holding another TYPE is
// refused. A request answers the book's rows that match its where-clause; an advise is sent each
// event that matches it, and then every later event of that order (so a CURRENT_STATUS filter
// still lets the order's end through).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MitaTia.Api.Data;

namespace StandIn
{
    class Orders : MarketData
    {
        const string Gateway = "ACCOUNT_GATEWAY", OrderTopic = "ORDER", Book = "ORDERS";
        const int StatusFid = 20683, ClaimRequired = 0x20000000;

        static readonly string[] Submits = { "UserSubmitOrder", "UserSubmitStagedOrder", "UserSubmitCompoundOrder" };
        static readonly string[] Handled = Submits.Concat(new[] { "UserSubmitChange", "UserSubmitCancel", "UserSubmitCancelAll", "UserClaimStagedOrder" }).ToArray();
        static readonly string[] Identity = { "ORDER_ID", "ORIGINAL_ORDER_ID", "REFERS_TO_ID", "TYPE", "CURRENT_STATUS", "LINKED_ORDER_ID", "ORDER_TAG" };

        /// <summary>
        /// An advise on the order book, and the orders (ORIGINAL_ORDER_ID) it has been sent events of.
        /// </summary>
        class Watch
        {
            public Orders Conv;
            public string Item, Format;
            public Tql Filter;
            public readonly HashSet<string> Followed = new HashSet<string>();

            public bool Sees(Row e)
            {
                string order = Text(e, "ORIGINAL_ORDER_ID");
                if (!Tql.Matches(e, _book, Filter.Where) &&
                    !(Followed.Contains(order) && Tql.Matches(e, _book, Filter.Where.Where(c => c.Fid != StatusFid))))
                    return false;
                Followed.Add(order);
                return true;
            }
        }

        static readonly object Lock = new object();
        static readonly List<Watch> Watches = new List<Watch>();
        static Table _book;
        static int _lastId;

        Orders(DataFile data) : base(data)
        {
        }

        public static new Conversation Open(DataFile data, Frame init)
        {
            if (!DataFile.Same(init.S[1], Gateway) || !DataFile.Same(init.S[2], OrderTopic))
                return null;
            lock (Lock)
            {
                if (_book == null)
                    _book = data.Find(Gateway, OrderTopic, Book) ?? new Table { Service = Gateway, Topic = OrderTopic, Name = Book };
            }
            return new Orders(data);
        }

        public override void OnRequest(string item, string format, bool paged)
        {
            Tql q = Query(item);
            if (q == null)
            {
                base.OnRequest(item, format, paged);
                return;
            }
            lock (Lock)
                SendRows(item, format, paged, _book.Rows.Where(r => Tql.Matches(r, _book, q.Where)).Select(q.Select).ToArray());
        }

        public override void OnAdvise(string item, string format)
        {
            Tql q = Query(item);
            if (q == null)
            {
                base.OnAdvise(item, format);
                return;
            }
            lock (Lock)
            {
                Watches.RemoveAll(w => w.Conv == this && w.Item == item);
                var watch = new Watch { Conv = this, Item = item, Format = format, Filter = q };
                foreach (Row r in _book.Rows.Where(r => Tql.Matches(r, _book, q.Where)))
                    watch.Followed.Add(Text(r, "ORIGINAL_ORDER_ID"));
                Watches.Add(watch);
                SendOtherAck(item, Ack.Ok | Ack.Advise);
            }
        }

        public override void OnUnadvise(string item, string format)
        {
            if (Query(item) == null)
            {
                base.OnUnadvise(item, format);
                return;
            }
            lock (Lock)
                SendOtherAck(item, (ushort)((Watches.RemoveAll(w => w.Conv == this && w.Item == item) > 0 ? Ack.Ok : 0) | Ack.Unadvise));
        }

        public override void OnTerminate()
        {
            lock (Lock)
                Watches.RemoveAll(w => w.Conv == this);
            base.OnTerminate();
        }

        public override void OnPoke(string item, string format, byte[] data)
        {
            if (Query(item) == null)
            {
                base.OnPoke(item, format, data);
                return;
            }
            Row[] rows = new RawData(data, DataFormat.Binary).GetDataAsBlock().Cast<Row>().ToArray();
            lock (Lock)
            {
                if (rows.Length == 0 || rows.Any(r => !Handled.Contains(Text(r, "TYPE"))))
                {
                    SendOtherAck(item, Ack.Poke);
                    return;
                }
                SendOtherAck(item, Ack.Ok | Ack.Poke);
                var submitted = new List<string>();
                string parent = null;
                foreach (Row r in rows)
                {
                    string type = Text(r, "TYPE"), id = NewId(), refersTo = Text(r, "REFERS_TO_ID");
                    Row order = _book.Rows.FirstOrDefault(o => Text(o, "ORDER_ID") == refersTo && Submits.Contains(Text(o, "TYPE")));
                    bool working = order != null && (Status(order) == "LIVE" || Status(order) == "PENDING");
                    switch (type)
                    {
                        case "UserSubmitChange":
                            Publish(With(r, "ORDER_ID", id, "ORIGINAL_ORDER_ID", working ? Text(order, "ORIGINAL_ORDER_ID") : refersTo,
                                "CURRENT_STATUS", working ? "COMPLETED" : "DELETED"));
                            if (working)
                                Publish(With(order, r.Cast<Field>().Where(f => !Identity.Contains(f.FieldInfo.Name))));
                            break;
                        case "UserSubmitCancel":
                            Publish(With(r, "ORDER_ID", id, "ORIGINAL_ORDER_ID", refersTo, "CURRENT_STATUS", working ? "COMPLETED" : "DELETED"));
                            if (working)
                                Delete(_book.Rows.Where(o => o == order || Text(o, "LINKED_ORDER_ID") == refersTo));
                            break;
                        case "UserSubmitCancelAll":
                            Publish(With(r, "ORDER_ID", id, "ORIGINAL_ORDER_ID", id, "REFERS_TO_ID", id, "CURRENT_STATUS", "COMPLETED"));
                            Delete(_book.Rows.Where(o => Submits.Contains(Text(o, "TYPE")) &&
                                new[] { "BANK", "BRANCH", "CUSTOMER", "DEPOSIT", "DISP_NAME", "BUYORSELL" }.All(n => Text(r, n) == "" || Text(r, n) == Text(o, n))));
                            break;
                        case "UserClaimStagedOrder":
                            working = order != null && Status(order) == "PENDING";
                            Publish(With(r, "ORDER_ID", id, "ORIGINAL_ORDER_ID", working ? Text(order, "ORIGINAL_ORDER_ID") : refersTo,
                                "CURRENT_STATUS", working ? "COMPLETED" : "DELETED"));
                            if (working)
                                Publish(With(order, "CURRENT_STATUS", "LIVE"));
                            break;
                        default:
                            Row added = With(r, "ORDER_ID", id, "ORIGINAL_ORDER_ID", id, "REFERS_TO_ID", id, "CURRENT_STATUS", "PENDING");
                            if (parent != null)
                                added = With(added, "LINKED_ORDER_ID", parent);
                            if (type == "UserSubmitCompoundOrder")
                                parent = id;
                            Publish(added);
                            IField flags = r["ORDER_FLAGS"];
                            if (flags == null || (flags.IntValue & ClaimRequired) == 0)
                                submitted.Add(id);
                            break;
                    }
                }
                if (submitted.Count > 0)
                    new Thread(() =>
                    {
                        Thread.Sleep(Program.UpdateInterval);
                        lock (Lock)
                            Publish(_book.Rows.Where(o => submitted.Contains(Text(o, "ORDER_ID")) && Status(o) == "PENDING").Select(o => With(o, "CURRENT_STATUS", "LIVE")).ToArray());
                    }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// The item's query when it names the order book; null for the other tables.
        /// </summary>
        static Tql Query(string item)
        {
            Tql q = Tql.Parse(item);
            return q != null && DataFile.Same(q.Table, Book) ? q : null;
        }

        /// <summary>
        /// The LIVE or PENDING orders among the rows go DELETED.
        /// </summary>
        static void Delete(IEnumerable<Row> orders)
        {
            Publish(orders.Where(o => Status(o) == "LIVE" || Status(o) == "PENDING").Select(o => With(o, "CURRENT_STATUS", "DELETED")).ToArray());
        }

        /// <summary>
        /// Books the events (each replaces the row of its ORDER_ID) and sends each advise the events
        /// it sees, in one block.
        /// </summary>
        static void Publish(params Row[] events)
        {
            foreach (Row e in events)
            {
                int i = _book.Rows.FindIndex(o => Text(o, "ORDER_ID") == Text(e, "ORDER_ID"));
                if (i < 0)
                    _book.Rows.Add(e);
                else
                    _book.Rows[i] = e;
            }
            foreach (Watch w in Watches)
            {
                Row[] seen = events.Where(w.Sees).Select(w.Filter.Select).ToArray();
                if (seen.Length > 0)
                    w.Conv.SendData(w.Item, w.Format, false, false, Block(seen));
            }
        }

        static string NewId()
        {
            string id;
            do
                id = string.Format("SI{0:D8}", ++_lastId);
            while (_book.Rows.Any(o => Text(o, "ORDER_ID") == id));
            return id;
        }

        /// <summary>
        /// A copy of the row with the fields replaced or added, and the TIME_STAMP of now.
        /// </summary>
        static Row With(Row row, IEnumerable<Field> set)
        {
            List<Field> fields = set.Where(f => f.FieldInfo.Name != "TIME_STAMP").Concat(new[] { Text("TIME_STAMP", DateTime.Now.ToString("yyyyMMddHHmmss")) }).ToList();
            return new Row(row.Cast<Field>().Where(f => fields.All(s => s.FieldInfo.ID != f.FieldInfo.ID)).Concat(fields).ToArray());
        }

        static Row With(Row row, params string[] nameValues)
        {
            return With(row, Enumerable.Range(0, nameValues.Length / 2).Select(i => Text(nameValues[2 * i], nameValues[2 * i + 1])));
        }

        static Field Text(string name, string value)
        {
            return new Field(FieldInformation.GetFieldInformation(name), FieldType.StringScalar, value);
        }

        /// <summary>
        /// The field's text; "" when the row does not carry it.
        /// </summary>
        static string Text(Row row, string name)
        {
            IField f = row[name];
            return f == null ? "" : f.StringValue;
        }

        static string Status(Row row)
        {
            return Text(row, "CURRENT_STATUS");
        }

    }
}

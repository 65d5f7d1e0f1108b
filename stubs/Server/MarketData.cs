// Stand-in server: the market-data services (TA_SRV/LIVEQUOTE, TA_SRV/LIVECHART, TA_TICKER,
// OPTIONS, NEWSSRV/NEWS ...), served from the data file's tables for the conversation's service
// and topic. A request answers the table's rows that match the where-clause; an advise is acked
// and then streams each of the table's update rows that matches it, one per update interval, until
// it is unadvised; the executes [ADDWATCH(TABLE,LIST,SYM,...)] and [DELETEWATCH(...)] keep the
// watch lists that an advise with 9034='LIST' follows.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MitaTia.Api.Data;

namespace StandIn
{
    class MarketData : Conversation
    {
        /// <summary>
        /// The symbol field of the where-clauses, and the watch-list field.
        /// </summary>
        const int SymbolFid = 1003, WatchListFid = 9034;

        /// <summary>
        /// Rows per page of a paged request.
        /// </summary>
        const int PageRows = 50;

        static readonly Regex Watch = new Regex(@"^\[(ADDWATCH|DELETEWATCH)\(([^,()]+),([^,()]+),([^()]+)\)\]$");

        readonly DataFile _data;
        readonly object _lock = new object();
        readonly Dictionary<string, HashSet<string>> _watchLists = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, CancellationTokenSource> _advises = new Dictionary<string, CancellationTokenSource>();

        protected MarketData(DataFile data)
        {
            _data = data;
        }

        public static Conversation Open(DataFile data, Frame init)
        {
            return data.Serves(init.S[1], init.S[2]) ? new MarketData(data) : null;
        }

        public override void OnRequest(string item, string format, bool paged)
        {
            Tql q = Tql.Parse(item);
            Table t = q == null ? null : _data.Find(Service, Topic, q.Table);
            if (t == null)
            {
                SendOtherAck(item, Ack.Request);
                return;
            }
            List<Condition> where = Resolve(q);
            SendRows(item, format, paged, t.Rows.Where(r => Tql.Matches(r, t, where)).Select(q.Select).ToArray());
        }

        /// <summary>
        /// Answers a request with the rows: one block, or pages of PageRows rows when paged.
        /// </summary>
        protected void SendRows(string item, string format, bool paged, Row[] rows)
        {
            int size = paged ? PageRows : Math.Max(rows.Length, 1);
            int at = 0;
            do
            {
                Row[] page = rows.Skip(at).Take(size).ToArray();
                at += size;
                SendData(item, format, true, at < rows.Length, Block(page));
            } while (at < rows.Length);
        }

        public override void OnAdvise(string item, string format)
        {
            Tql q = Tql.Parse(item);
            Table t = q == null ? null : _data.Find(Service, Topic, q.Table);
            if (t == null)
            {
                SendOtherAck(item, Ack.Advise);
                return;
            }
            var stop = new CancellationTokenSource();
            lock (_lock)
            {
                CancellationTokenSource old;
                if (_advises.TryGetValue(item, out old))
                    old.Cancel();
                _advises[item] = stop;
            }
            SendOtherAck(item, Ack.Ok | Ack.Advise);
            new Thread(() =>
            {
                // Each interval sends the first update row not yet sent that matches now, so the
                // symbols a watch list gains later get their rows too.
                var sent = new bool[t.Updates.Count];
                while (!stop.Token.WaitHandle.WaitOne(Program.UpdateInterval))
                {
                    List<Condition> where = Resolve(q);
                    int i = Enumerable.Range(0, sent.Length).Where(n => !sent[n] && Tql.Matches(t.Updates[n], t, where)).DefaultIfEmpty(-1).First();
                    if (i < 0)
                        continue;
                    sent[i] = true;
                    SendData(item, format, false, false, Block(new[] { q.Select(t.Updates[i]) }));
                }
            }) { IsBackground = true }.Start();
        }

        public override void OnAdviseRequest(string item, string format)
        {
            OnAdvise(item, format);
            OnRequest(item, format, false);
        }

        public override void OnUnadvise(string item, string format)
        {
            CancellationTokenSource stop;
            lock (_lock)
            {
                if (_advises.TryGetValue(item, out stop))
                    _advises.Remove(item);
            }
            if (stop != null)
                stop.Cancel();
            SendOtherAck(item, (ushort)((stop != null ? Ack.Ok : 0) | Ack.Unadvise));
        }

        public override void OnExecute(string command)
        {
            Match m = Watch.Match(command.Trim());
            if (!m.Success || _data.Find(Service, Topic, m.Groups[2].Value.Trim()) == null)
            {
                SendExecAck(command, Ack.Execute);
                return;
            }
            string key = m.Groups[2].Value.Trim() + "," + m.Groups[3].Value.Trim();
            IEnumerable<string> symbols = m.Groups[4].Value.Split(',').Select(s => s.Trim().Trim('\''));
            lock (_lock)
            {
                HashSet<string> list;
                if (!_watchLists.TryGetValue(key, out list))
                    _watchLists[key] = list = new HashSet<string>();
                foreach (string s in symbols)
                {
                    if (m.Groups[1].Value == "ADDWATCH")
                        list.Add(s);
                    else
                        list.Remove(s);
                }
            }
            SendExecAck(command, Ack.Ok | Ack.Execute);
        }

        public override void OnTerminate()
        {
            lock (_lock)
            {
                foreach (CancellationTokenSource stop in _advises.Values)
                    stop.Cancel();
                _advises.Clear();
            }
        }

        /// <summary>
        /// The where-clause with a watch list (9034='LIST') turned into its symbols as they are now.
        /// </summary>
        List<Condition> Resolve(Tql q)
        {
            lock (_lock)
            {
                return q.Where.Select(c =>
                {
                    if (c.Fid != WatchListFid)
                        return c;
                    HashSet<string> list;
                    _watchLists.TryGetValue(q.Table + "," + c.Values.FirstOrDefault(), out list);
                    return new Condition { Fid = SymbolFid, Op = "=", Values = list == null ? new List<string>() : list.ToList() };
                }).ToList();
            }
        }
    }
}

// Test helper, started by tests/StandIn/TalipcTests.cs: a second process that registers a
// TalipcDataServer for the service and topic given, through the talipc stand-in, and serves it
// until its standard input closes. It keeps what clients poke, by item: a request gets the item's
// rows (a nak for an unknown item), each advise of an item gets its later pokes as updates, and
// the execute [DELETE(item)] forgets an item. It prints "REGISTERED" once it serves.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Talipc;

namespace Program.Tests.StandIn
{
    static class TalipcPeer
    {
        static readonly Regex Delete = new Regex(@"^\[DELETE\((.+)\)\]$");

        static int Main(string[] args)
        {
            TestPerms.GrantAll();
            // The callbacks all come on the talipc stand-in's one reader thread, one at a time.
            var items = new Dictionary<string, RawData>();
            using (var app = new TalipcToolkitApp())
            using (TalipcDataServer server = app.Talipc.RegisterServer(args[0], args[1]))
            {
                server.OnNewClient += (s, e) =>
                {
                    e.Client.OnNewRequest += (c, r) =>
                    {
                        RawData data;
                        if (items.TryGetValue(r.Request.Item, out data))
                            r.Request.Respond(data);
                        else
                            r.Request.Nak((ushort)AckStatus.TYPE_REQ);
                    };
                    e.Client.OnNewPoke += (c, p) =>
                    {
                        items[p.Poke.Item] = p.Poke.Data;
                        p.Poke.Ack((ushort)(AckStatus.FLAG_ACK | AckStatus.TYPE_POKE));
                        foreach (ClientAdvise advise in server.Conversations.SelectMany(x => x.Store).Where(a => a.Item == p.Poke.Item).ToList())
                            advise.SendData(p.Poke.Data);
                    };
                    e.Client.OnNewExecute += (c, x) =>
                    {
                        Match m = Delete.Match(x.Execute.ExecuteString);
                        bool done = m.Success && items.Remove(m.Groups[1].Value);
                        x.Execute.Ack((ushort)((done ? AckStatus.FLAG_ACK : AckStatus.FLAG_NAK) | AckStatus.TYPE_EXEC));
                    };
                };
                Console.WriteLine("REGISTERED");
                while (Console.ReadLine() != null)
                {
                }
            }
            return 0;
        }
    }
}

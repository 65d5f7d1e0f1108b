/*
 * Subscribes a LiveQuoteTable to bid, ask and trade data for three symbols, against a server
 * started from quotes.dat. The first block must be the snapshot response for the two known
 * symbols, the next an update for MSFT alone, and nothing may follow. OnData events are queued in
 * a BlockingCollection, so the test takes them in order with timeouts.
 */
using System.Collections.Concurrent;
using System.Linq;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Livequote;
using Xunit;

namespace Program.Tests.StandIn
{
    public class LiveQuoteTests
    {
        [Fact]
        public void ALiveQuoteTableGetsTheSnapshotOfTwoSymbolsAndThenTheirUpdate()
        {
            TestPerms.GrantAll();
            using (new StandInServer("quotes.dat"))
            using (var app = new ClientAdapterToolkitApp())
            using (var table = new LiveQuoteTable(app))
            {
                var blocks = new BlockingCollection<DataEventArgs<LivequoteRecord>>();
                table.OnData += (s, e) => blocks.Add(e);
                // NONE is not in the data; the data's update for AAL is not asked for.
                table.WantData(table.TqlForBidAskTrade(new[] { "IBM", "MSFT", "NONE" }, null), true, true);
                // The table must start within 30000 ms.
                Assert.True(table.StartAndWait(30000));

                DataEventArgs<LivequoteRecord> e;
                Assert.True(blocks.TryTake(out e, 10000));
                Assert.True(e.Response);
                Assert.Equal(new[] { "IBM", "MSFT" }, e.Select(r => r.DispName));
                // Prices are in cents: 14520 is 145.20.
                Assert.Equal(new Price(14520, Basecode.Cents), e[0].Bid);
                Assert.Equal(2300000, e[1].Acvol1);

                Assert.True(blocks.TryTake(out e, 10000));
                Assert.False(e.Response);
                Assert.Equal("MSFT", e.Single().DispName);
                Assert.Equal(new Price(37140, Basecode.Cents), e[0].Bid);
                Assert.Equal(2300500, e[0].Acvol1);
                // The update carries no ask, so Ask is null rather than a price.
                Assert.Null(e[0].Ask);
                // A one-second wait finds no further block, so the AAL update that was not asked
                // for never arrives.
                Assert.False(blocks.TryTake(out e, 1000));
            }
        }
    }
}

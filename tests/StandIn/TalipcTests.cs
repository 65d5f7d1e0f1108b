using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Talipc;
using Xunit;

namespace Program.Tests.StandIn
{
    public class TalipcTests
    {
        [Fact]
        public void ATalipcQueryGetsTheRowsOfTwoSymbolsFromTheStandInServer()
        {
            TestPerms.GrantAll();
            using (new StandInServer("quotes.dat"))
            using (var app = new TalipcToolkitApp())
            using (AsyncQuery q = app.GetAsyncQuery("", "TA_SRV", "LIVEQUOTE", new FreeAsyncThreading()))
            {
                // The collection hands data from the callback thread to the test thread; TryTake
                // with a timeout fails the test instead of hanging if no data comes.
                var data = new BlockingCollection<DataEventArgs>();
                q.OnRequestData += (s, e) => data.Add(e);
                Assert.True(q.Connect(10000));
                // The request names three symbols, yet the assertions expect only two rows, IBM
                // then MSFT, so NONE contributes no row.
                q.Request("LIVEQUOTE;*;1003={'IBM','MSFT','NONE'}", "MIMEDOR4");

                DataEventArgs e0;
                Assert.True(data.TryTake(out e0, 10000));
                IDataBlock block = e0.Data.GetDataAsBlock();
                Assert.Equal(new[] { "IBM", "MSFT" }, block.Select(r => r["DISP_NAME"].StringValue));
                Assert.Equal(new Price(37135, Basecode.Cents), block[1]["BID"].PriceValue);
            }
        }

        [Fact]
        public void ATalipcDataServerInAnotherProcessAnswersAPokeARequestAnAdviseWithAnUpdateAndAnExecute()
        {
            TestPerms.GrantAll();
            using (new StandInServer("quotes.dat"))
            using (new Peer("PEER", "QUOTES"))
            using (var app = new TalipcToolkitApp())
            using (AsyncQuery q = app.GetAsyncQuery("", "Peer", "Quotes", new FreeAsyncThreading()))
            {
                // All four event kinds share one queue so Next can check that acks and data arrive
                // in exactly the order the steps below cause them.
                var events = new BlockingCollection<EventArgs>();
                q.OnOtherAck += (s, e) => events.Add(e);
                q.OnExecuteAck += (s, e) => events.Add(e);
                q.OnRequestData += (s, e) => events.Add(e);
                q.OnAdviseData += (s, e) => events.Add(e);
                Assert.True(q.Connect(10000));
                const string item = "QUOTE;IBM";

                // The request that follows reads back the bid of 14520 cents, showing that the
                // peer kept the poked value.
                q.Poke(item, Quote(14520));
                Assert.Equal(0x8005, Next<AckEventArgs>(events).Status);
                q.Request(item, "MIMEDOR4");
                Assert.Equal(new Price(14520, Basecode.Cents), Next<DataEventArgs>(events).Data.GetDataAsBlock()[0]["BID"].PriceValue);

                q.Advise(item, "MIMEDOR4");
                Assert.Equal(0x8000, Next<AckEventArgs>(events).Status);
                // With the advise active, this poke yields its own ack first and then an advise
                // update that carries the item name and the new bid of 14530.
                q.Poke(item, Quote(14530));
                Assert.Equal(0x8005, Next<AckEventArgs>(events).Status);
                DataEventArgs update = Next<DataEventArgs>(events);
                Assert.Equal(item, update.Item);
                Assert.Equal(new Price(14530, Basecode.Cents), update.Data.GetDataAsBlock()[0]["BID"].PriceValue);

                q.Execute("[DELETE(" + item + ")]");
                Assert.Equal(0x8006, Next<AckEventArgs>(events).Status);
                q.Request(item, "MIMEDOR4");
                // After the execute deletes the item, the request gets an ack with status 1 rather
                // than data.
                Assert.Equal(1, Next<AckEventArgs>(events).Status);
            }
        }

        [Fact]
        public void ATalipcQueryForAServiceThatNoOneServesDoesNotConnect()
        {
            TestPerms.GrantAll();
            using (new StandInServer("quotes.dat"))
            using (var app = new TalipcToolkitApp())
            using (AsyncQuery q = app.GetAsyncQuery("", "PEER", "QUOTES", new FreeAsyncThreading()))
            {
                // Nothing serves PEER/QUOTES in this test, so Connect returns false within its
                // 10-second limit.
                Assert.False(q.Connect(10000));
                // Connect has detached the query already; Disconnect, as its doc advises, has
                // nothing left to free.
                Assert.False(q.Disconnect());
            }
        }

        [Fact]
        public void AnAsyncQueryExPassesOnEveryExecuteTheServerSends()
        {
            TestPerms.GrantAll();
            // The protocol is created outside any using block, so the finally block calls Cleanup
            // even when an assertion fails.
            var protocol = new TalipcProtocol(null);
            try
            {
                using (var q = new AsyncQueryEx(protocol, "", "TA_SRV", "LIVEQUOTE", new FreeAsyncThreading()))
                {
                    var commands = new List<string>();
                    // ExecuteCallback is called directly, as if the server had sent each command,
                    // and both reach the subscriber in order.
                    q.OnExecuteEx.Subscribe(e => commands.Add(e.Command));
                    q.ExecuteCallback(new ExecuteEventArgs("[FIRST]"));
                    q.ExecuteCallback(new ExecuteEventArgs("[SECOND]"));
                    Assert.Equal(new[] { "[FIRST]", "[SECOND]" }, commands);
                }
            }
            finally
            {
                protocol.Cleanup();
            }
        }

        [Fact]
        public void ATalipcQueryIsTerminatedWhenTheProcessServingItIsGone()
        {
            TestPerms.GrantAll();
            using (new StandInServer("quotes.dat"))
            using (var peer = new Peer("PEER", "QUOTES"))
            using (var app = new TalipcToolkitApp())
            using (AsyncQuery q = app.GetAsyncQuery("", "PEER", "QUOTES", new FreeAsyncThreading()))
            using (var terminated = new ManualResetEventSlim())
            {
                q.OnTerminate += (s, e) => terminated.Set();
                Assert.True(q.Connect(10000));
                // After the peer process dies, the query must raise OnTerminate within 10 seconds
                // and then report itself as not connected.
                peer.Kill();
                Assert.True(terminated.Wait(10000));
                Assert.False(q.Connected);
            }
        }

        /// <summary>
        /// Builds a one-row block with DISP_NAME IBM and the given bid, then converts it to
        /// RawData, the form Poke takes.
        /// </summary>
        static RawData Quote(int bidCents)
        {
            return new DataBlock(new Row(new Field("DISP_NAME", FieldType.StringScalar, "IBM"),
                new Field("BID", FieldType.PriceScalar, new Price(bidCents, Basecode.Cents)))).ConvertToBinary();
        }

        /// <summary>
        /// Fails if no event arrives within 10 seconds or if it is not a T, and otherwise returns
        /// it as T.
        /// </summary>
        static T Next<T>(BlockingCollection<EventArgs> events) where T : EventArgs
        {
            EventArgs e;
            Assert.True(events.TryTake(out e, 10000));
            return Assert.IsType<T>(e);
        }

        /// <summary>
        /// Runs tests/StandIn/TalipcPeer in a second process, serving the service and topic through
        /// the stand-in server MITATIA_STANDIN names, until Dispose closes its input.
        /// </summary>
        sealed class Peer : IDisposable
        {
            readonly Process _process;

            public Peer(string service, string topic)
            {
                // The peer executable is located beside the test assembly, and its path is quoted
                // so that a directory with spaces stays one argument.
                var info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2}",
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalipcPeer.exe"), service, topic))
                {
                    // Standard output is redirected so the constructor can wait for REGISTERED,
                    // and standard input so Dispose can close it to stop the peer.
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                _process = Process.Start(info);
                // Reads lines until REGISTERED appears, returning false if the output ends first
                // because the peer exited.
                Task<bool> registered = Task.Run(() =>
                {
                    string line;
                    while ((line = _process.StandardOutput.ReadLine()) != null && line != "REGISTERED")
                    {
                    }
                    return line != null;
                });
                // A constructor that throws leaves the using block with nothing to dispose, so it
                // disposes the process itself before throwing.
                if (!registered.Wait(30000) || !registered.Result)
                {
                    Dispose();
                    throw new InvalidOperationException("the talipc peer did not start");
                }
            }

            public void Kill()
            {
                _process.Kill();
                // Waiting for exit here ensures the process is really gone before the test starts
                // waiting for the terminate event.
                _process.WaitForExit(10000);
            }

            public void Dispose()
            {
                try
                {
                    // Closing input asks a running peer to stop, and a peer still running after 10
                    // seconds is killed. The empty catch lets Dispose still release the Process
                    // object if these calls throw.
                    if (!_process.HasExited)
                        _process.StandardInput.Close();
                    if (!_process.WaitForExit(10000))
                        _process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
                _process.Dispose();
            }
        }
    }
}

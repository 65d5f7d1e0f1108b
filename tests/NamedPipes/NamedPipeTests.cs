/*
 * Checks a round trip over a named pipe. A server and a client are set up on a fresh GUID-based
 * name, the client connects, and each side sends one message the other receives. Closing the
 * client must then raise the server's Disconnected event. Handlers signal ManualResetEvents, and
 * every wait is capped at five seconds, so a lost message fails the test instead of hanging it.
 */
using System;
using System.Threading;
using Beltafen.Desktop.Integration.Common;
using Xunit;

namespace Tests.NamedPipes
{
    public class NamedPipeTests
    {
        [Fact]
        public void ServerAndClientExchangeMessagesAndReportConnectAndDisconnect()
        {
            // A new name per run keeps this pipe from clashing with any other pipe open on the
            // machine.
            string name = "test_" + Guid.NewGuid().ToString("N");
            var connected = new ManualResetEvent(false);
            var disconnected = new ManualResetEvent(false);
            var serverGot = new ManualResetEvent(false);
            var clientGot = new ManualResetEvent(false);
            string serverMsg = null, clientMsg = null;

            var server = new NamedPipeServer();
            server.Initialize(name);
            server.Connected += () => connected.Set();
            server.Disconnected += () => disconnected.Set();
            server.Message += msg => { serverMsg = msg; serverGot.Set(); };
            server.Start();

            var client = new NamedPipeClient();
            client.Initialize(name);
            client.Message += msg => { clientMsg = msg; clientGot.Set(); };
            client.Connect();
            Assert.True(connected.WaitOne(5000));
            Assert.True(client.IsConnected());

            client.SendData("ping");
            Assert.True(serverGot.WaitOne(5000));
            Assert.Equal("ping", serverMsg);
            server.SendData("pong");
            Assert.True(clientGot.WaitOne(5000));
            Assert.Equal("pong", clientMsg);

            // Checked with a zero timeout just before Close, so a disconnect raised any earlier
            // fails here.
            Assert.False(disconnected.WaitOne(0));
            client.Close();
            Assert.True(disconnected.WaitOne(5000));
        }
    }
}

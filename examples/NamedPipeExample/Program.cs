/*
 * Runs a ping/pong round trip over one named pipe between two processes of the same executable.
 * Each side hooks its handlers to ManualResetEvents and then waits on them with timeouts. The
 * process exits with 0 only when every step completed in time: for the server, that the disconnect
 * was seen and the client exited with 0.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Beltafen.Desktop.Integration.Common;

namespace NamedPipeExample
{
    /// <summary>
    /// Runs a NamedPipeServer and starts itself again with the argument "client" as the second
    /// process, which talks to it through a NamedPipeClient: one message each way, then the
    /// client closes and both sides report the disconnect.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Both processes must use this same name, or the client cannot reach the server.
        /// </summary>
        const string PipeName = "NamedPipeExample";

        static int Main(string[] args)
        {
            // With no arguments, or any first argument other than "client", this process runs as
            // the server.
            return args.Length > 0 && args[0] == "client" ? RunClient() : RunServer();
        }

        static int RunServer()
        {
            var disconnected = new ManualResetEvent(false);
            var server = new NamedPipeServer();
            server.Initialize(PipeName);
            server.Connected += () => Console.WriteLine("server: client connected");
            server.Message += msg =>
            {
                Console.WriteLine("server: received '" + msg + "'");
                // The server replies from inside the Message handler, so each message it receives
                // gets one "pong".
                server.SendData("pong");
            };
            server.Disconnected += () =>
            {
                Console.WriteLine("server: client disconnected");
                disconnected.Set();
            };
            server.Start();

            // Under Mono the second process is "mono <this exe> client", on Windows "<this exe> client".
            string self = typeof(Program).Assembly.Location;
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : self, (mono ? "\"" + self + "\" " : "") + "client")
            {
                UseShellExecute = false
            };
            using (Process client = Process.Start(start))
            {
                // These two waits run one after the other, so the server can wait up to 30 seconds
                // in total.
                bool seen = disconnected.WaitOne(15000);
                bool exited = client.WaitForExit(15000);
                Console.WriteLine("server: disconnect seen: " + seen + ", client " + (exited ? "exit code " + client.ExitCode : "still running"));
                // Because && stops at the first false value, ExitCode is read only after the
                // process has exited, since reading it on a running process throws.
                return seen && exited && client.ExitCode == 0 ? 0 : 1;
            }
        }

        static int RunClient()
        {
            var reply = new ManualResetEvent(false);
            var disconnected = new ManualResetEvent(false);
            var client = new NamedPipeClient();
            client.Initialize(PipeName);
            client.Message += msg =>
            {
                Console.WriteLine("client: received '" + msg + "'");
                reply.Set();
            };
            client.Disconnected += () => disconnected.Set();
            client.Connect();
            Console.WriteLine("client: connected: " + client.IsConnected());

            client.SendData("ping");
            // Close is called even when no reply arrives within 5 seconds.
            bool answered = reply.WaitOne(5000);
            client.Close();
            // This result is printed but does not affect the exit code.
            Console.WriteLine("client: disconnected: " + disconnected.WaitOne(5000));
            return answered ? 0 : 1;
        }
    }
}

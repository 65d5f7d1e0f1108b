using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Program.Tests.StandIn
{
    /// <summary>
    /// Runs the stand-in server (stubs/Server) on a free loopback port with a data file from this
    /// folder, points MITATIA_STANDIN at it for the native client adapter, and stops it on Dispose.
    /// </summary>
    sealed class StandInServer : IDisposable
    {
        readonly Process _process;
        readonly StringBuilder _errors = new StringBuilder();

        public StandInServer(string dataFile, int updateIntervalMs = 300)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" 0 {2}",
                Path.Combine(dir, "StandInServer.exe"), Path.Combine(dir, "StandIn", dataFile), updateIntervalMs))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            string address = null;
            using (var started = new ManualResetEventSlim())
            {
                _process = new Process { StartInfo = info };
                _process.OutputDataReceived += (s, e) =>
                {
                    if (address == null && e.Data != null && e.Data.StartsWith("MITATIA_STANDIN="))
                    {
                        address = e.Data.Substring("MITATIA_STANDIN=".Length);
                        started.Set();
                    }
                };
                _process.ErrorDataReceived += (s, e) => { lock (_errors) _errors.AppendLine(e.Data); };
                _process.Exited += (s, e) => started.Set();
                _process.EnableRaisingEvents = true;
                _process.Start();
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                started.Wait(30000);
            }
            if (address == null)
            {
                Dispose();
                lock (_errors)
                    throw new InvalidOperationException("the stand-in server did not start: " + _errors);
            }
            Environment.SetEnvironmentVariable("MITATIA_STANDIN", address);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MITATIA_STANDIN", null);
            try
            {
                if (!_process.HasExited)
                    _process.Kill();
                _process.WaitForExit(10000);
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
        }
    }

    /// <summary>
    /// The order server (apiproxy.dat) of the tests that start the RTD data caches, 010's and the
    /// add-in's: each is one per process and stays with the server it started on, so these tests
    /// share one, with the permissions granted.
    /// </summary>
    public sealed class OrderServer : IDisposable
    {
        readonly StandInServer _server;

        public OrderServer()
        {
            TestPerms.GrantAll();
            _server = new StandInServer("apiproxy.dat");
        }

        public void Dispose()
        {
            _server.Dispose();
            TestPerms.Refuse();
        }
    }

    [CollectionDefinition("order server")]
    public class OrderServerCollection : ICollectionFixture<OrderServer>
    {
    }
}

// Stand-in for the MIMEDOR servers and the infrastructure behind the client adapter, which cannot
// be had here. The native stand-ins (stubs/native) connect to it over loopback TCP at the address
// that the environment variable MITATIA_STANDIN names; it serves what the data file given at its
// start holds (DataFile.cs) and computes every reply from that file and the request.
//
//   mono StandInServer.exe <data file> [<port>] [<update interval ms>]
//
// It listens on 127.0.0.1 (port 0 or none: a free port) and prints the setting to use, e.g.
// "MITATIA_STANDIN=127.0.0.1:40123". It runs until it is stopped.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn
{
    static class Program
    {
        /// <summary>
        /// The services, asked in turn to open a conversation for an INITIATE; null means not served.
        /// </summary>
        public static readonly List<Func<Frame, Conversation>> Services = new List<Func<Frame, Conversation>>();

        /// <summary>
        /// The time before each streamed update row, in milliseconds.
        /// </summary>
        public static int UpdateInterval = 200;

        static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: StandInServer.exe <data file> [<port>] [<update interval ms>]");
                return 2;
            }
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            DataFile data = DataFile.Load(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            if (args.Length > 2)
                UpdateInterval = int.Parse(args[2]);
            Services.Add(init => Orders.Open(data, init));
            Services.Add(init => MarketData.Open(data, init));

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("MITATIA_STANDIN={0}", listener.LocalEndpoint);
            while (true)
            {
                var link = new Link(listener.AcceptTcpClient());
                new Thread(link.Run) { IsBackground = true }.Start();
            }
        }
    }
}

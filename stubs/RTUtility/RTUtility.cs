// A stand-in for the COM server "MitatiaRtd.RTUtility.1" (the market-data utility that 007's buttons
// call late-bound): only those members. Its DoLogin is a sign-in, and it signs in; its UserCanTrade is
// a permission check, and it always refuses. The symbol and field searches look in the lists a host
// fills (entries "name~description"). Compiled into the add-in assembly and found by its ProgId
// (ComFactoryUtil); not visible to COM, so registering the add-in does not register it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace MitatiaRtd
{
    [ComVisible(false)]
    [ProgId("MitatiaRtd.RTUtility.1")]
    public class RTUtility
    {
        public static List<string> Symbols = new List<string>();
        public static List<string> Fields = new List<string>();

        public bool RealtimeDataStarted { get; private set; }

        public bool DoLogin(string user)
        {
            return true;
        }

        public bool UserCanTrade(string user)
        {
            return false;
        }

        public void StartRealtimeData(int start)
        {
            RealtimeDataStarted = start != 0;
        }

        public void DoRefresh(int refresh) { }

        public void DoShutDown(int shutDown)
        {
            RealtimeDataStarted = false;
        }

        /// <summary>
        /// %MimedorDIR%, else the current folder.
        /// </summary>
        public string GetMimedorFolder()
        {
            return Environment.GetEnvironmentVariable("MimedorDIR") ?? Environment.CurrentDirectory;
        }

        public string GetSplashUrl()
        {
            return "http://www.tradingdesk.example/excel/splash";
        }

        /// <summary>
        /// The entries whose name starts with the text (a trailing '*' is the wildcard); all of them
        /// for "".
        /// </summary>
        public Array SearchSymbols(string text, int flags)
        {
            return Search(Symbols, text);
        }

        public Array SearchFields(string text, int flags)
        {
            return Search(Fields, text);
        }

        /// <summary>
        /// A column layout file, one "name~description" entry a line.
        /// </summary>
        public Array LoadFields(string path, int flags)
        {
            return File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
        }

        private static Array Search(List<string> entries, string text)
        {
            string prefix = text.TrimEnd('*');
            return entries.Where(e => e.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }
}

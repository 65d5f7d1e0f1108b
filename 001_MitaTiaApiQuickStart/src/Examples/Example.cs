using System;
using System.Threading;
using MitaTia.Api.Application;
using MitaTia.Api.Domain.Order;

namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// Base of every example Form1 lists. An example describes itself through its constructor and
    /// does its work in Run, which Start calls on its own STA thread (an example may show a modal
    /// form). Output goes out line by line through OnLine; Stop releases the waits.
    /// </summary>
    internal abstract class Example
    {
        readonly ManualResetEvent _stop = new ManualResetEvent(false);

        protected string _symbol;
        protected bool _usesRoute;
        protected bool _testSymbolsOnly;

        /// <summary>
        /// Raised on the example's thread for each line it writes.
        /// </summary>
        public event Action<string> OnLine;

        /// <summary>
        /// Raised on the example's thread when Run has returned or thrown.
        /// </summary>
        public event EventHandler OnDone;

        protected Example(string table, string description, ExampleCategory category, bool needsMarketDataConnectivity = false)
        {
            Table = table;
            Description = description;
            Category = category;
            NeedsMarketDataConnectivity = needsMarketDataConnectivity;
            CanStop = true;
        }

        public string Table { get; private set; }
        public string Description { get; private set; }
        public ExampleCategory Category { get; private set; }

        /// <summary>
        /// True for the examples that read a symbol (and News), so Form1 offers the symbol box.
        /// </summary>
        public bool NeedsMarketDataConnectivity { get; private set; }
        public bool UsesRoute { get { return _usesRoute; } }
        public bool UsesSettings { get; protected set; }
        public bool CanStop { get; protected set; }

        public string Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }

        public string Route { get; set; }

        protected abstract void Run(ToolkitApp app);

        /// <summary>
        /// Runs the example on a new STA background thread. An exception thrown by Run (for
        /// example a refused permission) is written to the output and logged, not rethrown.
        /// </summary>
        public void Start(ToolkitApp app)
        {
            _stop.Reset();
            var thread = new Thread(() =>
            {
                try
                {
                    Run(app);
                }
                catch (Exception e)
                {
                    WriteLine("EXCEPTION: {0}", e.Message);
                    MessageAppEx.LogException(e);
                }
                finally
                {
                    var xEvt = OnDone;
                    if (xEvt != null) xEvt(this, EventArgs.Empty);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            _stop.Set();
        }

        /// <summary>
        /// Writes one line; without arguments the text is written as it is (it may hold braces).
        /// </summary>
        protected void WriteLine(string fmt, params object[] args)
        {
            string line = args.Length == 0 ? fmt : string.Format(fmt, args);
            var xEvt = OnLine;
            if (xEvt != null) xEvt(line);
        }

        /// <summary>
        /// True when one of the handles fires; false on timeout or Stop.
        /// </summary>
        protected bool WaitAny(int ms, params WaitHandle[] handles)
        {
            var all = new WaitHandle[handles.Length + 1];
            handles.CopyTo(all, 0);
            all[handles.Length] = _stop;
            int n = WaitHandle.WaitAny(all, ms);
            return n != WaitHandle.WaitTimeout && n < handles.Length;
        }

        /// <summary>
        /// True when the interval has passed; false if the error handle fires or Stop is pressed.
        /// </summary>
        protected bool WaitForIntervalOrError(int ms, WaitHandle error)
        {
            return WaitHandle.WaitAny(new[] { error, _stop }, ms) == WaitHandle.WaitTimeout;
        }

        /// <summary>
        /// One line per order record, e.g. "ORDER 1234 UserSubmitOrder LIVE: BUY 100 IBM @ MKT
        /// ACCT A.TEST.C.D".
        /// </summary>
        protected void DisplayOrder(OrderRecord r)
        {
            WriteLine("ORDER {0} {1} {2}: {3} {4} {5} @ {6} ACCT {7}.{8}.{9}.{10}", r.OrderId, r.Type, r.CurrentStatus,
                r.Buyorsell, r.Volume, r.DispName, r.Price.HasValue ? r.Price.Value.ToString() : r.PriceType,
                r.Bank, r.Branch, r.Customer, r.Deposit);
        }
    }
}

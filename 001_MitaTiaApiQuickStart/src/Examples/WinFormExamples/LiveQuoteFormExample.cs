using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart.Examples.WinFormExamples {
    /// <summary>
    /// This example is a simple quotes and trades symbol stream.
    /// </summary>
    class LiveQuoteFormExample : Example {
        /// <summary>
        /// CTOR
        /// </summary>
        public LiveQuoteFormExample() : base("Livequote", "WinForm livequote example", ExampleCategory.MarketData, true) {
            CanStop = false; // do not expose a stop button
        }

        protected override void Run(ToolkitApp app) {
            var f = new LiveQuoteForm(app, _symbol);
            WriteLine("This example runs in its own window.");
            WriteLine("Starting...");
            // ShowDialog blocks Run until Exit closes the form, so "...Done" is written after the
            // table has been disposed.
            f.ShowDialog();

            WriteLine("...Done");
        }
    }
}

/*
 * Opens an OptionSymbologyForm as a modal dialog under the Livequote group of the MarketData
 * category; ShowDialog blocks Run until the user closes the window, after which "...Done" is
 * written.
 */
using MitaTia.Api.Application;
using MitaTia.Api.Domain;

namespace MitaTiaApiQuickStart.Examples.WinFormExamples
{
    /// <summary>
    /// This example opens the options symbology form.
    /// </summary>
    class OptionSymbologyExample : Example
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public OptionSymbologyExample() : base("Livequote", "Options Symbology Example", ExampleCategory.MarketData, false)
        {
        }

        protected override void Run(ToolkitApp app)
        {
            var f = new OptionSymbologyForm();
            WriteLine("This example runs in its own window.");
            WriteLine("Starting...");
            f.ShowDialog();

            WriteLine("...Done");
        }
    }
}

/*
 * Starts the WinForms app: enables visual styles, creates one ClientAdapterToolkitApp that lives
 * as long as the main form and disposes it when the form closes. A ToolkitPermsException is shown
 * in a message box and the program then ends normally; any other exception is logged as critical
 * with its details and then rethrown.
 */
using System;
using System.Windows.Forms;
using MitaTia.Api.Application;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Exceptions;

namespace MitaTiaApiQuickStart
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                using (var app = new ClientAdapterToolkitApp())
                {
                    Application.Run(new Form1(app));
                }
            }
            catch (ToolkitPermsException xEx)
            {
                MessageBox.Show(xEx.Message, "PERMISSION ERROR");
            }
            catch (Exception e)
            {
                MessageAppEx.LogSev(Severity.Critical, "Detected top-level exception in MitaTiaAPIQuickStart");
                MessageAppEx.LogException(e);
                throw;
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace CalmeVo
{
    /// <summary>
    /// Asks for the trading password before orders are sent. OK closes with DialogResult.OK, and
    /// Cancel or closing the window with DialogResult.Cancel.
    /// </summary>
    public partial class PasswordForm : Form
    {
        public PasswordForm()
        {
            InitializeComponent();
        }

        public string Password
        {
            get { return txtPassword.Text; }
        }
    }
}

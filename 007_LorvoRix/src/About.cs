using System;
using System.Windows.Forms;

namespace LorvoRix
{
    /// <summary>
    /// Names the product and links to the splash page that RTUtility gives.
    /// </summary>
    public partial class About : Form
    {
        public About()
        {
            InitializeComponent();
        }

        public void SetSplashUrl(string url)
        {
            lnkSplash.Text = url;
        }

        private void lnkSplash_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(null, lnkSplash.Text);
        }
    }
}

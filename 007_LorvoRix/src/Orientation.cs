/*
 * Modal dialog that asks whether data is inserted across or down from the selected cell. A caller
 * may preset OrientationType. OnLoad checks the matching button, and any value other than VERTICAL
 * checks horizontal. OK stores the choice, while Cancel leaves the field unchanged.
 */
using System;

using System.Windows.Forms;

namespace LorvoRix
{
    public partial class Orientation : Form
    {
        public Orient OrientationType;
        public Orientation()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (rdbHorizontally.Checked)
                OrientationType = Orient.HORIZONTAL;
            else
                OrientationType = Orient.VERTICAL;

            // Setting DialogResult passes OK back to the caller's ShowDialog call.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            if (Orient.VERTICAL == OrientationType)
            {
                rdbHorizontally.Checked = false;
                rdbVertically.Checked = true;
            }
            else
            {
                rdbHorizontally.Checked = true;
                rdbVertically.Checked = false;
            }
        }
    }
}

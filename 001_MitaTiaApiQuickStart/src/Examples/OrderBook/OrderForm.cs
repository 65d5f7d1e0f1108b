using System;
using System.Windows.Forms;

namespace MitaTiaApiQuickStart.Examples.OrderBook
{
    /// <summary>
    /// Order ticket for OrderBookForm. OK submits (a new order, or a change); "Cancel Order"
    /// (change mode only) returns Abort, which cancels the order; Close returns Ignore, and a
    /// window closed otherwise returns Cancel, which does nothing.
    /// </summary>
    public partial class OrderForm : Form
    {
        public enum OrderMode
        {
            New,
            Change,
            View
        }

        public OrderForm()
        {
            InitializeComponent();
        }

        public OrderMode Mode { get; set; }

        public string Symbol
        {
            get { return txtSymbol.Text; }
            set { txtSymbol.Text = value; }
        }

        public string Side
        {
            get { return cmbSide.Text; }
            set { cmbSide.Text = value; }
        }

        public string Volume
        {
            get { return txtVolume.Text; }
            set { txtVolume.Text = value; }
        }

        public string Price
        {
            get { return txtPrice.Text; }
            set { txtPrice.Text = value; }
        }

        public bool IsLimit
        {
            get { return chkLimit.Checked; }
            set { chkLimit.Checked = value; }
        }

        private void OrderForm_Load(object sender, EventArgs e)
        {
            // A new order edits everything, a change only volume and price, a view nothing.
            txtSymbol.ReadOnly = Mode != OrderMode.New;
            cmbSide.Enabled = Mode == OrderMode.New;
            txtVolume.ReadOnly = Mode == OrderMode.View;
            chkLimit.Enabled = Mode != OrderMode.View;
            btnOK.Visible = Mode != OrderMode.View;
            btnOK.Text = Mode == OrderMode.New ? "Submit" : "Change";
            btnCancelOrder.Visible = Mode == OrderMode.Change;
            Text = Mode + " Order";
            chkLimit_CheckedChanged(null, EventArgs.Empty);
        }

        private void chkLimit_CheckedChanged(object sender, EventArgs e)
        {
            txtPrice.ReadOnly = Mode == OrderMode.View || !chkLimit.Checked;
        }
    }
}

/*
 * Panel of record-type, layout and field-group choices for an order grid, each exposed as a
 * read-only property. Its handlers chain: record type enables layouts, layout sets the field-group
 * boxes, and the entry box enables the option groups.
 */
using System;
using System.Windows.Forms;

namespace CalmeVo.SetupForm
{
	public partial class OrderGridSetupControl : UserControl
	{
		public OrderGridSetupControl()
		{
			InitializeComponent();

			// These boxes are disabled here and driven only by rbSymbol_CheckedChanged.
			cbSubmitOrder.Enabled = cbOrderStatus.Enabled = false;

            if (Environment.Is64BitProcess)
            {
                rbEvents.Enabled = rbTrades.Enabled = rbOrderId.Enabled = false;
            }

			// Syncs enabled states with the designer defaults. The direct cbSubmitOrder call
			// covers the case where setting its Checked value raises no event.
			rbStatus_CheckedChanged(null, null);
			cbSubmitOrder_CheckedChanged(null, null);
			rbSymbol_CheckedChanged(null, null);
		}

		public bool Status  { get { return rbStatus.Checked; } }
		public bool Events  { get { return rbEvents.Checked; } }
		public bool Trades  { get { return rbTrades.Checked; } }

		public bool Symbols     { get { return rbSymbol.Checked; } }
		public bool OrderIds    { get { return rbOrderId.Checked; } }
		public bool MostRecent  { get { return rbMostRecent.Checked; } }

		public bool SubmitColumns   { get { return cbSubmitOrder.Checked; } }
		public bool StatusColumns   { get { return cbOrderStatus.Checked; } }
		
		public bool SameAccountForAll { get { return cbSameAccountForAll.Checked; } }
		
		public int NumRows { get { return (int) nbrNumRows.Value; } }

		private void rbStatus_CheckedChanged(object sender, EventArgs e)
		{
			rbSymbol.Enabled    = this.Status;
			rbOrderId.Enabled   = this.Status && !Environment.Is64BitProcess;
			// Most Recent serves only event and execution records, and Symbol and Order Status
			// layouts serve only plain orders.
			rbMostRecent.Enabled= this.Events || this.Trades;

			RadioHelper.MakeConsistent(rbSymbol, rbOrderId, rbMostRecent);
		}
		
		private void cbSubmitOrder_CheckedChanged(object sender, EventArgs e)
		{
			gbSubmitOrder.Enabled = cbSubmitOrder.Checked;
			gbNumRows.Enabled = !Symbols;
		}

		private void rbSymbol_CheckedChanged(object sender, EventArgs e)
		{
            // After each layout change, SubmitColumns equals Symbols and StatusColumns is true.
            cbSubmitOrder.Checked   = this.Symbols;
            cbOrderStatus.Checked   = true;
		}
	}
}

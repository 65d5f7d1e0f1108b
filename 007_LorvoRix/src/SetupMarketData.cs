using System;
using System.Windows.Forms;

namespace LorvoRix
{
	/// <summary>
	/// The market data request dialog: quotes for a list of symbols, or the symbols of a chain,
	/// with the fields to show. Settings live in the static setup cache, so they carry over from
	/// one opening of the dialog to the next.
	/// </summary>
	public partial class SetupMarketData : Form
	{
		public SetupMarketData()
		{
			InitializeComponent();

			// Enter adds the text (one or more comma-separated entries) to the list below it.
			txtSymbol.KeyPress += new KeyPressEventHandler(txtSymbol_EditOver);
			txtField.KeyPress += new KeyPressEventHandler(txtField_EditOver);
		}

		public static SetupMarketDataCache setup = new SetupMarketDataCache();

		private void OnLoad(object sender, EventArgs e)
		{
			rbChains.Checked = setup.mktType == "Chains";
			rbQuotes.Checked = !rbChains.Checked;
			ControlUtil.Instance.LoadListBox(ref lstSymbols, ref setup.SymbolList);
			ControlUtil.Instance.LoadListBox(ref lstFields, ref setup.FieldsList);

			txtRootSymbol.Text = setup.rootSymbol;
			int nFound = cmbChainType.FindStringExact(setup.chainType);
			cmbChainType.SelectedIndex = (-1 != nFound) ? nFound : 0;
			edtRows.Value = setup.nRows;
			txtFilter1.Text = setup.Filter1;
			txtFilter2.Text = setup.Filter2;
			txtFilter3.Text = setup.Filter3;

			rdbVertical.Checked = setup.OrientationType == Orient.VERTICAL;
			rdbHorizontal.Checked = !rdbVertical.Checked;
			chkUseCellReference.Checked = setup.bUseCellReference;
			rbType_CheckedChanged(sender, e);
		}

		/// <summary>
		/// A chain makes its own symbols from the root symbol, so only one of the two groups is in
		/// use at a time.
		/// </summary>
		private void rbType_CheckedChanged(object sender, EventArgs e)
		{
			grpSymbols.Enabled = rbQuotes.Checked;
			grpChain.Enabled = rbChains.Checked;
		}

		private void txtSymbol_EditOver(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				ControlUtil.Instance.TextEditOver(ref lstSymbols, ref txtSymbol);
			}
		}

		private void txtField_EditOver(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				ControlUtil.Instance.TextEditOver(ref lstFields, ref txtField);
			}
		}

		private void btnDeleteSymbol_Click(object sender, EventArgs e)
		{
			ControlUtil.Instance.DeleteItem(ref lstSymbols);
		}

		private void btnDeleteField_Click(object sender, EventArgs e)
		{
			ControlUtil.Instance.DeleteItem(ref lstFields);
		}

		/// <summary>
		/// Copies the dialog into setup.
		/// </summary>
		private void Ok_Click(object sender, EventArgs e)
		{
			setup.mktType = rbChains.Checked ? "Chains" : "Quotes";
			setup.SymbolList = ControlUtil.Instance.GetListItems(ref lstSymbols);
			setup.FieldsList = ControlUtil.Instance.GetListItems(ref lstFields);

			setup.rootSymbol = txtRootSymbol.Text.Trim();
			setup.chainType = cmbChainType.SelectedItem.ToString();
			setup.nRows = (int)edtRows.Value;
			setup.Filter1 = txtFilter1.Text.Trim();
			setup.Filter2 = txtFilter2.Text.Trim();
			setup.Filter3 = txtFilter3.Text.Trim();

			setup.OrientationType = rdbHorizontal.Checked ? Orient.HORIZONTAL : Orient.VERTICAL;
			setup.bUseCellReference = chkUseCellReference.Checked;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}

using System;
using System.Windows.Forms;

namespace CalmeVo.SetupForm
{
	/// <summary>
	/// Shown for balance grids, which have no options: one row per account, all accounts.
	/// </summary>
	public partial class BalanceGridSetupControl : UserControl
	{
		public BalanceGridSetupControl()
		{
			InitializeComponent();
		}
	}
}

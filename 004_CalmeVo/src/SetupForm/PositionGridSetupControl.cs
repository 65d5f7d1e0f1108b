/*
 * Panel of layout and account options for a position grid. Change, Added and MostRecent are fixed
 * at false, so only Symbol, Alphabetic, SameAccountForAll and NumRows vary.
 */
using System;
using System.Windows.Forms;

namespace CalmeVo.SetupForm
{
	public partial class PositionGridSetupControl : UserControl
	{
		public PositionGridSetupControl()
		{
			InitializeComponent();

			rbCurrent_CheckedChanged(null, null);
			rbSymbol_CheckedChanged(null, null);
		}

		public bool Current { get { return rbCurrent.Checked; } }
		public bool Change { get { return false; } }
		public bool Symbol { get { return rbSymbol.Checked; } }
		public bool Alphabetic { get { return rbAlphabetic.Checked; } }
        public bool Added { get { return false; } }

		public bool MostRecent { get { return false; } }
		public bool SameAccountForAll { get { return cbSameAccountForAll.Checked; } }
		public int NumRows { get { return (int) nbrNumRows.Value; } }

		private void rbCurrent_CheckedChanged(object sender, EventArgs e)
		{
			rbSymbol.Enabled    = this.Current;
			rbAlphabetic.Enabled = this.Current;

			RadioHelper.MakeConsistent(rbSymbol, rbAlphabetic);
		}

		private void rbSymbol_CheckedChanged(object sender, EventArgs e)
		{
			// This handler is wired only to rbSymbol. A radio button also raises CheckedChanged
			// when it clears, so switching to Alphabetic also re-enables the row count.
			nbrNumRows.Enabled = !Symbol;
		}
	}
}

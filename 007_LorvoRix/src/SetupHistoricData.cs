/*
 * Edits the static SetupHistoricDataCache `setup`, which holds the symbols, data period, columns,
 * key, sort order, date and time range and row estimate for a historic data request. OnLoad copies
 * the cache into the controls, and cmbDataPeriod_SelectedIndexChanged rebuilds the
 * period-dependent column and key lists. The date, time, interval and checkbox handlers write some
 * fields back to `setup` at once and call CalculateNewRowsToShow, which re-estimates the row
 * count. Ok_Click copies every control into `setup` and closes with DialogResult.OK; Cancel_Click
 * closes with DialogResult.No, but values already written by those handlers stay in the cache.
 * Symbol list edits go through ControlUtil.Instance, using txtSymbol as a hidden in-place editor.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace LorvoRix
{
	public partial class SetupHistoricData : Form
	{
		/// <summary>
		/// Builds the controls, adds tooltips, and wires txtSymbol as an in-place editor that stays
		/// hidden until ShowSymbolEditBox shows it over the list.
		/// </summary>
		public SetupHistoricData()
		{
			InitializeComponent();
			SetToolTipsForcontrols();

			//keyup event has ben ovierridden - instead of clozing the form - now always closes the edit box
			txtSymbol.KeyPress += new KeyPressEventHandler(txtSymbol_EditOver);
			txtSymbol.LostFocus += new EventHandler(txtSymbol_FocusOver);
			txtSymbol.Hide();

			// Enter in txtExtraSymbol passes its text to ControlUtil.TextEditOver, the same path
			// btnAdd_Click uses when that box is not empty.
			txtExtraSymbol.KeyPress += new KeyPressEventHandler(txtExtraSymbol_EditOver);
		}

        private void SetToolTipsForcontrols()
        {
			MyToolTip.SetToolTip(this.txtExtraSymbol, "Enter symbol/comma seperater symbols and hit Enter");
			MyToolTip.SetToolTip(this.btnAdd, "Add");
			MyToolTip.SetToolTip(this.btnDelete, "Delete");
			MyToolTip.SetToolTip(this.btnClear, "Clear All");
			MyToolTip.SetToolTip(this.btnMoveDn, "Move Down");
			MyToolTip.SetToolTip(this.btnMoveUp, "Move Up");
			MyToolTip.SetToolTip(this.btnSave, "Save");
			MyToolTip.SetToolTip(this.lstSymbols, "Selected symbols. Click Add button or hit Enter to add a new symbol");
			MyToolTip.SetToolTip(this.btnLoad, "Open");
			MyToolTip.SetToolTip(this.btnSymbolGuide, "Search Symbols");
			MyToolTip.SetToolTip(this.cmbDataPeriod, "Select data period");
			MyToolTip.SetToolTip(this.edtBarInervals, "Provide bar interval for intraday bars");
			MyToolTip.SetToolTip(this.lstColumns, "Choose columns to show");
			MyToolTip.SetToolTip(this.edtDayBack, "Provide number of days back");
			MyToolTip.SetToolTip(this.edtRowsToShow, "Provide number of rows to show");
			MyToolTip.SetToolTip(this.dtEndTime, "Provide end  time");
			MyToolTip.SetToolTip(this.dtStartTime, "Provide start time");
			MyToolTip.SetToolTip(this.chkStartTime, "Select to provide time bound data");
			MyToolTip.SetToolTip(this.dtEndDay, "Provide end date");
			MyToolTip.SetToolTip(this.chkVertical, "Stack symbols Vertically");
			MyToolTip.SetToolTip(this.chkStartBarAtOpen, "Select to start bars at open");
			MyToolTip.SetToolTip(this.chkExcludeNoVolBar, "Select to exclude bars with no volume");
			MyToolTip.SetToolTip(this.chkStartDate, "Select this to provide a start day rather then days back");
			MyToolTip.SetToolTip(this.dtStartDay, "Provide a start date");
			MyToolTip.SetToolTip(this.chkUseCellReference, "Check to reference the symbol and column from an Excel cell");
			MyToolTip.SetToolTip(this.chkBarNumbers, "Show a seperate column for key");
			MyToolTip.SetToolTip(this.cmbDataKey, "Select a data key");
			MyToolTip.SetToolTip(this.chkShowPrePostData, "Show pre/post market data");
			MyToolTip.SetToolTip(this.cmbSortKey, "Sort keys in ascending or descending order");
        }
        /// <summary>
        /// Copies the cache into the controls. The order matters because several assignments here
        /// raise change events that reach CalculateNewRowsToShow or refill other controls.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
		{
			// Runs before chkUpperCaseSymbol is restored, so LoadSymbols sees the checkbox in its
			// designer state (unchecked) and loads the saved symbols unchanged.
			LoadSymbols(ref setup.SymbolList);
			chkUpperCaseSymbol.Checked = setup.bUpperCaseSymbol;
			chkVertical.Checked = setup.bOrientVerticle;
			chkUseCellReference.Checked = setup.bUseCellReference;
			dtEndDay.Value = setup.EndDay;
			edtDayBack.Value = (decimal)setup.DaysBack;
			edtRowsToShow.Value = (decimal)setup.RowsToShow;
			chkStartDate.Checked = setup.bDateBound;
			// Each picker bounds the other: the earliest end date is the start date and the latest
			// start date is the end date, so the range cannot be inverted.
			dtEndDay.MinDate = setup.StartDay;
			dtStartDay.Value = setup.StartDay;
			dtStartDay.MaxDate = setup.EndDay;//ensures start date is always lower
			// Sets the enabled states directly because CheckedChanged does not fire when the
			// restored value equals the designer default of unchecked.
			if (chkStartDate.Checked)
			{
				edtDayBack.Enabled = false;
				dtStartDay.Enabled = true;
			}
			else
			{
				edtDayBack.Enabled = true;
				dtStartDay.Enabled = false;
			}

			chkStartBarAtOpen.Checked = setup.StartBarAtOpen;
			chkExcludeNoVolBar.Checked = setup.ExcludeBarsWithNoVolume;

			chkStartTime.Checked = setup.doTimeBound;
			dtStartTime.Value = setup.StartTime;
			dtStartTime.MaxDate = setup.EndTime;
			dtEndTime.Value = setup.EndTime;
			dtEndTime.MinDate = setup.StartTime;
			chkBarNumbers.Checked = setup.bShowBarNumbers;

			chkShowPrePostData.Checked = setup.bShowPrePostData;

			cmbDataPeriod.Items.Add("Intraday");
			cmbDataPeriod.Items.Add("Daily");
			cmbDataPeriod.Items.Add("Weekly");
			cmbDataPeriod.Items.Add("Monthly");
			cmbDataPeriod.Items.Add("Trades");
			// FindStringExact returns -1 for an unknown or empty saved name, and then the first
			// entry is selected. Setting SelectedIndex from -1 fires
			// cmbDataPeriod_SelectedIndexChanged. That refills lstColumns and cmbDataKey and
			// resets edtDayBack and edtBarInervals to the period defaults, which is why the key
			// and column lookups below come after it.
			int nFound = cmbDataPeriod.FindStringExact(setup.DataPeriod);
			if (-1 != nFound)
				cmbDataPeriod.SelectedIndex = nFound;
			else
				cmbDataPeriod.SelectedIndex = 0;


			//bar number, date or date & time
			nFound = cmbDataKey.FindStringExact(setup.DataKey);
			if (-1 != nFound)
				cmbDataKey.SelectedIndex = nFound;
			else
				cmbDataKey.SelectedIndex = 0;


			lstColumns.CheckOnClick = true;
			// An empty saved column list leaves every column checked, as
			// EnableDataPeriodDependentControls set them. Otherwise all are unchecked and only the
			// saved names still offered by the current period are checked again; other names are
			// skipped.
			if (setup.ColumnList.Count > 0)
			{
				for (int i = 0; i < lstColumns.Items.Count; i++)
					lstColumns.SetItemChecked(i, false);
			}
			foreach (string str in setup.ColumnList)
			{
				nFound = lstColumns.FindStringExact(str);
				if (-1 != nFound)
					lstColumns.SetItemChecked(nFound, true);
			}

			// Attached only now, so filling the pickers above does not write back to `setup` or
			// trigger recalculation.
			dtStartDay.ValueChanged += new EventHandler(this.dtStartDay_ValueChanged);
			dtEndDay.ValueChanged += new EventHandler(this.dtEndDay_ValueChanged);
			dtStartTime.ValueChanged += new EventHandler(this.dtStartTime_ValueChanged);
			dtEndTime.ValueChanged += new EventHandler(this.dtEndTime_ValueChanged);

			cmbSortKey.Items.Add("Ascending Order");
			cmbSortKey.Items.Add("Descending Order");
			nFound = cmbSortKey.FindStringExact(setup.SortKey);
			if (-1 != nFound)
				cmbSortKey.SelectedIndex = nFound;
			else
				cmbSortKey.SelectedIndex = 0;
		}

		/// <summary>
		/// Resets the period-dependent controls to a baseline, then narrows them for the selected
		/// period. Intraday enables the bar interval and offers a Bar Number or Date &amp; Time
		/// key. Trades caps days back at 5, allows only a Bar Number key and turns off pre/post
		/// data. Daily, Weekly and Monthly also clear and disable the time-range controls. It ends
		/// with every column in the new list checked.
		/// </summary>
		private void EnableDataPeriodDependentControls()
		{
			this.edtBarInervals.Enabled = false;
			this.chkStartBarAtOpen.Enabled = true;
			this.chkExcludeNoVolBar.Enabled = true;
			this.chkStartTime.Enabled = true;
			this.label3.Enabled = true;
			this.dtStartTime.Enabled = true;
			this.dtEndTime.Enabled = true;
			chkShowPrePostData.Enabled = true;
			// NumericUpDown moves Value down to a lower Maximum, so switching to Trades pulls a
			// larger days-back value down to 5.
			edtDayBack.Maximum = 5000;

			this.lstColumns.Items.Clear();
			this.cmbDataKey.Items.Clear();


			string dataPeriod = this.cmbDataPeriod.SelectedItem.ToString();
			if (dataPeriod == "Intraday")
			{
				lstColumns.Items.Add("Date");
				lstColumns.Items.Add("Time");
				lstColumns.Items.Add("Open");
				lstColumns.Items.Add("High");
				lstColumns.Items.Add("Low");
				lstColumns.Items.Add("Close");
				lstColumns.Items.Add("Volume");
				lstColumns.Items.Add("Trades");
				this.edtBarInervals.Enabled = true;

				cmbDataKey.Items.Add("Bar Number");
				cmbDataKey.Items.Add("Date & Time");
				cmbDataKey.SelectedIndex = 0;
				cmbDataKey.Enabled = true;
			}
			else if (dataPeriod == "Trades")
			{
				lstColumns.Items.Add("Date");
				lstColumns.Items.Add("Time");
				lstColumns.Items.Add("Price");
				lstColumns.Items.Add("Volume");
				this.chkStartBarAtOpen.Enabled = false;
				this.chkExcludeNoVolBar.Enabled = false;
				edtDayBack.Maximum = 5;

				cmbDataKey.Items.Add("Bar Number");
				cmbDataKey.SelectedIndex = 0;
				cmbDataKey.Enabled = false;
				this.chkShowPrePostData.Enabled = false;
				this.chkShowPrePostData.Checked = false;
			}
			else
			{
				lstColumns.Items.Add("Date");
				lstColumns.Items.Add("Open");
				lstColumns.Items.Add("High");
				lstColumns.Items.Add("Low");
				lstColumns.Items.Add("Close");
				lstColumns.Items.Add("Volume");
				lstColumns.Items.Add("Money Flow");
				lstColumns.Items.Add("Interest");
				this.chkStartBarAtOpen.Enabled = false;
				this.chkExcludeNoVolBar.Enabled = false;
				this.chkStartTime.Checked = false;
				this.chkStartTime.Enabled = false;
				this.label3.Enabled = false;
				this.dtStartTime.Enabled = false;
				this.dtEndTime.Enabled = false;

				cmbDataKey.Items.Add("Bar Number");
				cmbDataKey.Items.Add("Date");
				cmbDataKey.SelectedIndex = 0;
				cmbDataKey.Enabled = true;
				this.chkShowPrePostData.Enabled = false;
				this.chkShowPrePostData.Checked = false;
			}

			//set all columns default on
			for (int i = 0; i < lstColumns.Items.Count; i++)
			{
				lstColumns.SetItemChecked(i, true);
			}
		}

		/// <summary>
		/// Writes every control back into the cache. Options whose checkbox is disabled for the
		/// current period are stored as false, not with their last checked state.
		/// </summary>
		private void Ok_Click(object sender, EventArgs e)
		{
			//////////
			//symbols
			setup.SymbolList.Clear();
			setup.SymbolList = ControlUtil.Instance.GetListItems(ref lstSymbols);

			/////////
			//columms
			setup.ColumnList.Clear();
			setup.ColumnList = ControlUtil.Instance.GetCheckedItems(ref lstColumns);
			setup.DataPeriod = cmbDataPeriod.SelectedItem.ToString();
			setup.BarIntervals = (int)edtBarInervals.Value;
			setup.DataKey = cmbDataKey.SelectedItem.ToString();
			setup.SortKey = cmbSortKey.SelectedItem.ToString();

			///////////
			//data type
			setup.StartBarAtOpen = false;
			if (chkStartBarAtOpen.Enabled)
			{
				setup.StartBarAtOpen = chkStartBarAtOpen.Checked;
			}
			setup.ExcludeBarsWithNoVolume = false;
			if (chkExcludeNoVolBar.Enabled)
			{
				setup.ExcludeBarsWithNoVolume = chkExcludeNoVolBar.Checked;
			}
			setup.IncludeIrrTrades = false;

			////////
			//range
			setup.EndDay = dtEndDay.Value;
			setup.bDateBound = false;
			if (chkStartDate.Enabled)
			{
				setup.bDateBound = chkStartDate.Checked; //ensures that only those options will be stored that is enabled
			}
			setup.StartDay = dtStartDay.Value;
			setup.DaysBack = (int)edtDayBack.Value;

			//update daysback from end date to start day if datebound option is checked
			if (setup.bDateBound)
			{
				TimeSpan diff  = setup.EndDay.Subtract(setup.StartDay);
				setup.DaysBack = diff.Days + 1;
			}
			
			
			setup.doTimeBound = false;
			if (chkStartTime.Enabled)
			{
				setup.doTimeBound = chkStartTime.Checked;
			}
			// When the time bound is off, the cached start and end times keep their earlier
			// values.
			if (setup.doTimeBound)
			{
				setup.StartTime = dtStartTime.Value;
				setup.EndTime = dtEndTime.Value;
			}
			setup.RowsToShow = (int)edtRowsToShow.Value;

			//////
			//misc
			setup.bOrientVerticle = chkVertical.Checked;
			setup.bUseCellReference = chkUseCellReference.Checked;
			setup.bShowBarNumbers = chkBarNumbers.Checked;
			setup.bUpperCaseSymbol = chkUpperCaseSymbol.Checked;
			setup.bShowPrePostData = this.chkShowPrePostData.Checked;

			this.DialogResult = DialogResult.OK;

			this.Close();
		}

		private void txtSymbol_FocusOver(object sender, EventArgs e)
		{
			ControlUtil.Instance.FocusOrEditOver(ref lstSymbols, ref txtSymbol);
		}

		private void txtSymbol_EditOver(object sender, KeyPressEventArgs e)
		{
			// Enter both commits the edit and opens the editor again. Because KeyPress runs before
			// KeyUp, txtSymbol_KeyUp then sees the same Enter and calls btnAdd_Click.
			if (e.KeyChar == '\r')
			{
				ControlUtil.Instance.FocusOrEditOver(ref lstSymbols, ref txtSymbol);
				ShowSymbolEditBox(sender);
			}
		}

		private void txtExtraSymbol_EditOver(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				ControlUtil.Instance.TextEditOver(ref lstSymbols, ref txtExtraSymbol);
			}
		}
		private void txtSymbol_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return) //to handle "Enter" key is pressed in the text box
				btnAdd_Click(sender, e);
			else if (e.KeyCode == Keys.Escape)
			{
				//clear the current entry
				this.txtSymbol.Text = "";
				ControlUtil.Instance.FocusOrEditOver(ref lstSymbols, ref txtSymbol);
			}

		}

		private void ShowSymbolEditBox(object sender)
		{
			ControlUtil.Instance.ShowEditBox(ref lstSymbols, ref txtSymbol);
		}
		private void Cancel_Click(object sender, EventArgs e)
		{
			// User clicked Cancel button in the dialog
			// Setting the DialogResult to DialogResult.No and closing the dialog
			this.DialogResult = DialogResult.No;
			this.Close();
		}

		/// <summary>
		/// Adds one blank row at the end of the list and opens the editor on it, unless
		/// txtExtraSymbol holds text; in that case that text is committed and no row is added.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			//entry through symbol text box
			if (this.txtExtraSymbol.Text.Trim().Length > 0)
			{
				ControlUtil.Instance.TextEditOver(ref lstSymbols, ref txtExtraSymbol);
				return;
			}

			//remove prev. selection anyway
			lstSymbols.SelectedIndex = -1;

			int nLen = lstSymbols.Items.Count;
			// Reuses a trailing blank row instead of adding another. For example, [IBM, ""]
			// selects index 1, while [IBM] appends "" and selects index 1.
			if (nLen > 0)
			{
				string sLastSymbol =
					lstSymbols.Items[lstSymbols.Items.Count - 1].ToString().Trim();
				if (sLastSymbol == "")
				{
					lstSymbols.SelectedIndex = lstSymbols.Items.Count - 1;
				}
				else
				{
					lstSymbols.SelectedIndex = lstSymbols.Items.Add("");
				}
			}
			else
			{
				//add an empty entry
				lstSymbols.SelectedIndex = lstSymbols.Items.Add("");
			}
			ShowSymbolEditBox(sender);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			ControlUtil.Instance.DeleteItem(ref lstSymbols);
		}
		private void btnClear_Click(object sender, EventArgs e)
		{
			ControlUtil.Instance.ClearItems(ref lstSymbols);
		}

		/// <summary>
		/// Fills lstSymbols from theList, upper-casing a copy when chkUpperCaseSymbol is checked.
		/// Otherwise the caller's own list object is passed on to ControlUtil.LoadListBox.
		/// </summary>
		private void LoadSymbols(ref List<string> theList)
		{
			List<string> theCopyList = new List<string>();
			if (chkUpperCaseSymbol.Checked)
			{
				foreach(string s in theList)
				{
					string str = s.ToUpper();
					theCopyList.Add(str);
				}
			}
			else
			{
				theCopyList = theList;
			}

			ControlUtil.Instance.LoadListBox(ref lstSymbols, ref theCopyList);
		}
		/// <summary>
		/// Static, so every instance of this form shares one cache, and its values last from one
		/// opening of the dialog to the next.
		/// </summary>
		public static SetupHistoricDataCache setup = new SetupHistoricDataCache();

        /// <summary>
        /// Searches with the text of the hidden editor txtSymbol plus a trailing '*', and does
        /// nothing if RTUtility is null. Each result is split on '~' and its first part kept, so
        /// "ABC~text" adds "ABC". Results are appended after the current list items without
        /// removing duplicates, and the combined list is reloaded through LoadSymbols.
        /// </summary>
        private void btnSymbolGuide_Click(object sender, EventArgs e)
        {
            if (CalmeVo.ComFactoryUtil.RTUtility == null)
                return;
            string sSearchStr = this.txtSymbol.Text.Trim();
            sSearchStr = sSearchStr + '*';

            Array arrSymbols = CalmeVo.ComFactoryUtil.RTUtility.SearchSymbols(sSearchStr, 0);
            if (arrSymbols != null)
            {
                List<string> toAdd = new List<string>();
                toAdd = ControlUtil.Instance.GetListItems(ref lstSymbols);

                foreach (string s in arrSymbols)
                {
                    List<string> symDescription = new List< string>(s.Split('~'));
                    toAdd.Add(symDescription[0].Trim());
                }

                LoadSymbols(ref toAdd);
            }

        }

		/// <summary>
		/// Checking Start Time clears Start Bars at Open, which runs
		/// chkStartBarAtOpen_CheckedChanged. That calls back into this method. The loop stops
		/// because the second attempt to uncheck an already unchecked box raises no event.
		/// </summary>
		private void chkStartTime_CheckedChanged(object sender, EventArgs e)
		{
			if (chkStartTime.Checked)
			{
				dtStartTime.Enabled = true;
				dtEndTime.Enabled = true;
				this.chkStartBarAtOpen.Checked = false;
				setup.doTimeBound = true;
			}
			else
			{
				dtStartTime.Enabled = false;
				dtEndTime.Enabled = false;
				setup.doTimeBound = false;
			}


			CalculateNewRowsToShow();
		}

		/// <summary>
		/// Estimates the number of rows for the current settings and writes it to setup.RowsToShow,
		/// setup.nTotalRawRows and edtRowsToShow. Daily, Weekly and Monthly use one row per day
		/// back. Trades uses DaysBack * 100. Intraday uses DaysBack * ceil(minutes per day / bar
		/// interval).
		/// </summary>
		private void CalculateNewRowsToShow()
		{
            if (setup.bDateBound)
            {
                TimeSpan diff = setup.EndDay.Subtract(setup.StartDay);
                setup.DaysBack = diff.Days + 1;
            }
            else
            {
                setup.DaysBack = (int)edtDayBack.Value;
            }

			setup.RowsToShow = setup.DaysBack;

			//assumes normal trading time
			int secPerDay = 6 /*hours*/* 60 /*minutes*/ + 30;
			//nb: market open time = 9:30, market close = 16:00
			TimeSpan marketOpenTime = new TimeSpan(9, 30, 0);
			TimeSpan marketCloseTime = new TimeSpan(16, 0, 0);
			DateTime dtNow = DateTime.Now;


			if (setup.doTimeBound)
			{
				TimeSpan ts = setup.EndTime - setup.StartTime;
				// With a time bound the day length is the picked window: 10:00 to 11:00 with
				// 15-minute bars over 2 days gives 2 * ceil(60/15) = 8 rows.
				secPerDay = (int)ts.TotalMinutes;
			}

			// edtBarInervals is enabled for the Intraday period only once a period has been
			// chosen, so this test selects the intraday formula.
			if (edtBarInervals.Enabled)
			{
				setup.BarIntervals = (int)edtBarInervals.Value;
				if (0 != setup.BarIntervals)
				{
					// Without a time bound or Start Bars at Open, the day is measured from the
					// first bar returned by setup.StartBar up to 16:00. If that bar is not at
					// 9:30, one extra row per day is added. With a 9:30 bar and 7-minute
					// intervals, one day gives ceil(390/7) = 56 rows.
					if (!setup.doTimeBound && !setup.StartBarAtOpen)
					{
						DateTime tm = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day,
							marketOpenTime.Hours, marketOpenTime.Minutes, marketOpenTime.Seconds);
						DateTime startBarTime = setup.StartBar(tm);
						secPerDay =  (int)(marketCloseTime - startBarTime.TimeOfDay).TotalMinutes;

						setup.RowsToShow = setup.DaysBack *
							(int)Math.Ceiling((double)(secPerDay) / (double)setup.BarIntervals);
						if (startBarTime.Hour!=marketOpenTime.Hours ||
							startBarTime.Minute!=marketOpenTime.Minutes)
						{
							setup.RowsToShow += setup.DaysBack;
						}

					}
					else
					{
						setup.RowsToShow = setup.DaysBack *
							(int)Math.Ceiling((double)(secPerDay) / (double)setup.BarIntervals);
					}
				}
			}
			else if (this.cmbDataPeriod.SelectedItem.ToString() == "Trades")
			{
				//max possible
				setup.RowsToShow = setup.DaysBack * 100;

			}
			// NumericUpDown throws when Value falls outside its range, so the estimate has to stay
			// between 0 and the 10,000,000 maximum set in the designer.
			edtRowsToShow.Value = setup.RowsToShow;
			setup.nTotalRawRows = setup.RowsToShow;
		}

		private void edtBarInervals_ValueChanged(object sender, EventArgs e)
		{
			CalculateNewRowsToShow();
		}

		private void btnMoveUp_Click(object sender, EventArgs e)
		{
			ControlUtil.Instance.MoveUp(ref lstSymbols);
		}

		private void btnMoveDn_Click(object sender, EventArgs e)
		{
			ControlUtil.Instance.MoveDown(ref lstSymbols);
		}

		private void lstSymbols_DoubleClick(object sender, EventArgs e)
		{
			ShowSymbolEditBox(sender);
		}

		private void lstSymbols_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				ShowSymbolEditBox(sender);
			}
			else if (e.KeyCode == Keys.Delete)
			{
				btnDelete_Click(sender, e);
			}

		}

		/// <summary>
		/// Keeps Start Bars at Open and Start Time mutually exclusive. It then runs
		/// chkStartTime_CheckedChanged so the time pickers and setup.doTimeBound follow the new
		/// state before the row estimate is recalculated.
		/// </summary>
		private void chkStartBarAtOpen_CheckedChanged(object sender, EventArgs e)
		{
			//only one should be enabled at one time
			if (this.chkStartBarAtOpen.Checked)
				this.chkStartTime.Checked = false;
			chkStartTime_CheckedChanged(sender, e);

			setup.StartBarAtOpen = this.chkStartBarAtOpen.Checked;
			CalculateNewRowsToShow();
		}

        
		/// <summary>
		/// Does nothing when the list is empty or RTUtility is null. Otherwise it writes the listed
		/// symbols to the chosen file, starting in the Parm subfolder of the folder returned by
		/// GetMimedorFolder.
		/// </summary>
		private void Save_Click(object sender, EventArgs e)
		{
			List<string> symbols = ControlUtil.Instance.GetListItems(ref lstSymbols);
			if (symbols.Count() <= 0)
				return;

            if (CalmeVo.ComFactoryUtil.RTUtility == null)
                return;
            
			SaveFileDialog fileDlg = new SaveFileDialog();
			fileDlg.DefaultExt = "slf";
			fileDlg.InitialDirectory =
				CalmeVo.ComFactoryUtil.RTUtility.GetMimedorFolder()+"\\Parm";
			fileDlg.Filter = "Symbol files (*.slf)|*.slf|All files (*.*)|*.*";
			fileDlg.Title = "Save Symbols";
			if (fileDlg.ShowDialog() == DialogResult.OK)
			{
				FileUtil.Instance.SaveToFile(fileDlg.FileName.ToString().Trim(), ref symbols);
			}
			fileDlg.Dispose();
		}

		/// <summary>
		/// Loaded symbols pass through LoadSymbols, so the upper-case option applies to them.
		/// </summary>
		private void Load_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDlg = new OpenFileDialog();
			fileDlg.Filter = "Symbol files (*.slf)|*.slf|All files (*.*)|*.*";
			fileDlg.Title = "Select a symbol(slf) file";
			if (fileDlg.ShowDialog() == DialogResult.OK)
			{
				List<string> symbols = new List<string>();
				symbols = FileUtil.Instance.ReadCustomFile(fileDlg.FileName.ToString().Trim());
				LoadSymbols(ref symbols);
			}
			fileDlg.Dispose();
		}

		/// <summary>
		/// Writes bDateBound to the cache before recalculating, because CalculateNewRowsToShow
		/// reads the mode from `setup`, not from the checkbox.
		/// </summary>
		private void chkStartDate_CheckedChanged(object sender, EventArgs e)
		{
			if (chkStartDate.Checked)
			{
				edtDayBack.Enabled = false;
				dtStartDay.Enabled = true;
				//ensure that it gets stored in global cache even if save button is not clicked
				setup.bDateBound = true;
			}
			else
			{
				edtDayBack.Enabled = true;
				dtStartDay.Enabled = false;
				setup.bDateBound = false;
			}

			CalculateNewRowsToShow();
		}

		/// <summary>
		/// CharacterCasing changes only text typed into the two edit boxes afterwards; symbols
		/// already in the list keep their case.
		/// </summary>
		private void OnUpperCaseStateChanged(object sender, EventArgs e)
		{
			if (chkUpperCaseSymbol.Checked == true)
			{
				txtSymbol.CharacterCasing = CharacterCasing.Upper;
				txtExtraSymbol.CharacterCasing = CharacterCasing.Upper;
			}
			else
			{
				txtSymbol.CharacterCasing = CharacterCasing.Normal;
				txtExtraSymbol.CharacterCasing = CharacterCasing.Normal;
			}
		}

		/// <summary>
		/// Rebuilds the period-dependent controls first, so the new days-back Maximum is in place,
		/// then applies the defaults: Intraday 1 day with 5-minute bars, Trades 1 day, and the
		/// other periods 200 days. The final recalculation covers the case where neither value
		/// changed and no ValueChanged event fired.
		/// </summary>
		private void cmbDataPeriod_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableDataPeriodDependentControls();
			string dataPeriod =
				this.cmbDataPeriod.SelectedItem.ToString();
			if (dataPeriod == "Intraday")
			{
				edtDayBack.Value = 1;
				this.edtBarInervals.Value = 5;
			}
			else if (dataPeriod == "Trades")
			{
				this.edtDayBack.Value = 1;
				this.edtBarInervals.Value = 1;
			}
			else
			{
				edtDayBack.Value = 200;
				this.edtBarInervals.Value = 1;
			}
			CalculateNewRowsToShow();
		}

		private void edtDayBack_ValueChanged(object sender, EventArgs e)
		{
			setup.DaysBack = (int)edtDayBack.Value;
			CalculateNewRowsToShow();
			//update startday accordingly - if populated from static DayBack value
			if (setup.bDateBound == false)
			{
				TimeSpan tsDaysBack = new TimeSpan(setup.DaysBack, 0, 0, 0);
				dtStartDay.Value = dtEndDay.Value.Subtract(tsDaysBack);
			}
		}

		private void dtEndDay_ValueChanged(object sender, EventArgs e)
		{
			setup.EndDay = dtEndDay.Value;
			dtStartDay.MaxDate = setup.EndDay;//ensures start date is always lower
			CalculateNewRowsToShow();
		}

		private void dtStartDay_ValueChanged(object sender, EventArgs e)
		{
			setup.StartDay = dtStartDay.Value;
			dtEndDay.MinDate = setup.StartDay;
			CalculateNewRowsToShow();

			// Runs after CalculateNewRowsToShow has set DaysBack to the inclusive count, and
			// replaces it with the plain difference when that is positive: for 1 Mar to 10 Mar, 10
			// becomes 9.
			if (setup.bDateBound)
			{
				int diff = (setup.EndDay - setup.StartDay).Days;
				if (diff > 0)
				{
					setup.DaysBack = diff;
				}
			}

		}

		private void dtStartTime_ValueChanged(object sender, EventArgs e)
		{
			setup.StartTime = this.dtStartTime.Value;
			// Pairs with dtEndTime_ValueChanged so that the start time can never be later than the
			// end time.
			dtEndTime.MinDate = setup.StartTime;
			CalculateNewRowsToShow();

		}

		private void dtEndTime_ValueChanged(object sender, EventArgs e)
		{
			setup.EndTime = this.dtEndTime.Value;
			dtStartTime.MaxDate = setup.EndTime;
			CalculateNewRowsToShow();
		}
	}
}

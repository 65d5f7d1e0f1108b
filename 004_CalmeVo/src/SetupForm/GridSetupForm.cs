/*
 * Dialog in which the user picks one of three grid kinds and sets its options. The caller then
 * reads the result through read-only properties. The combo box index is the single source of
 * truth: GridType casts it, and every other property branches on GridType before asking the
 * matching panel control for its options. Properties read live control state, so each read
 * reflects the controls at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CalmeVo.SetupForm
{
	public partial class GridSetupForm : Form
	{
		public GridSetupForm(GridType gt)
		{
			InitializeComponent();

			// Item order must line up with GridType's numeric values, since the index is cast to
			// and from GridType here and in the GridType property.
			cbGridType.Items.Add("Orders");
			cbGridType.Items.Add("Positions");
			cbGridType.Items.Add("Balances");

            cbGridType.SelectedIndex = (int) gt;//default

			// The direct call makes panel visibility match the selection even if the assignment
			// above raised no event.
			cbGridType_SelectedIndexChanged(null, null);//match initial to displayed
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// An order grid with neither field group checked is refused: the error shows and
			// DialogResult stays unset, so the dialog remains open.
			if (this.GridType == GridType.Order && !order.SubmitColumns && !order.StatusColumns)
			{
				Popper.Error("Please select at least one order field group.");
			}
			else
			{
				this.DialogResult = DialogResult.OK;
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		public GridType GridType
		{
			get { return (GridType) cbGridType.SelectedIndex; }
		}

		/// <summary>
		/// Built fresh on each read. Orders yield Sub, Ord or both, in that order. An order grid
		/// with both boxes unchecked gives an empty list, the case button1_Click rejects.
		/// </summary>
		public List<FieldIdGroup> SelectedGroups
		{
			get
			{
				var l = new List<FieldIdGroup>();

				switch (this.GridType)
				{
					case GridType.Order:
						if (order.SubmitColumns)
						{
							l.Add(FieldIdGroup.Sub);
						}
						
						if (order.StatusColumns)
						{
							l.Add(FieldIdGroup.Ord);
						}
						break;

					case GridType.Position:
						l.Add(FieldIdGroup.Pos);
						break;

					case GridType.Balance:
						l.Add(FieldIdGroup.Bal);
						break;
				}

				return l;
			}
		}

		/// <summary>
		/// Chooses first by process bitness, then by grid type, then by the first set option in a
		/// fixed order. For example, a 32-bit Position grid with alphabetic layout passes Change
		/// (false) and returns RLTKPosSorted.
		/// </summary>
		public string RtdAbbr(FieldId id)
		{
            if (Environment.Is64BitProcess)
            {
                switch (this.GridType)
                {
                    case GridType.Balance:
                        return "RtApiBalance";

                    case GridType.Position:
                        if (position.Change)        return "RtApiPosHist";
                        if (position.Alphabetic)    return "RtApiPosSorted";
                        return "RtApiPos";

                    case GridType.Order:
                        // Record type is tested before layout, so Trades or Events decide the name
                        // whatever the layout is.
                        if (order.Trades)   return "RtApiTrade";
                        if (order.Events)   return "RtApiOrdHist";  //not supported in 64 bit mode (yet)
                        if (order.OrderIds) return "RtApiOrdSorted";    //not supported in 64 bit mode (yet)
                        return "RtApiOrdByTag";
                }
            }
            else
            {
                switch (this.GridType)
                {
                    case GridType.Balance:
                        return "RLTKBalance";

                    case GridType.Position:
                        if (position.Change)        return "RLTKPosHist";
                        if (position.Alphabetic)    return "RLTKPosSorted";
                        if (position.Added)         return "RLTKPosAddOrder";
                        return "RLTKPos";

                    case GridType.Order:
                        if (order.Trades)   return "RLTKTrade";
                        if (order.Events)   return "RLTKOrdHist";
                        if (order.OrderIds) return "RLTKOrdSorted";
                        return "RLTKOrd";
                }
            }

			return "?";
		}

		/// <summary>
		/// True when rows are not keyed by symbol. Balance grids always give false.
		/// </summary>
		public bool IsById
		{
			get
			{
                switch (this.GridType)
                {
                    case GridType.Balance:   return false;
                    case GridType.Position:  return !position.Symbol;
                    case GridType.Order:     return !order.Symbols;
                }

                return false;
			}
		}

		/// <summary>
		/// Options are tested in the same order as RtdAbbr's 32-bit path, so a set of options picks
		/// the matching label.
		/// </summary>
		public string GridLabel
		{
			get
			{
                switch (this.GridType)
                {
                    case GridType.Balance:   return "Beltafen EMS Balances";
                    case GridType.Position:
                        if (position.Change)    return "Beltafen EMS Position Changes";
                        if (position.Alphabetic)return "Beltafen EMS Current Positions (Alphabetical)";
                        if (position.Added)     return "Beltafen EMS Current Positions (Order Added)";
                        return "Beltafen EMS Current Positions";

                    case GridType.Order:
                        if (order.Trades)   return "Beltafen EMS Executions";
                        if (order.Events)   return "Beltafen EMS Order Events";
                        if (order.OrderIds) return "Beltafen EMS Orders (by Id)";
                        return "Beltafen EMS Order Entry";
                }

				return "?";
			}
		}

		public bool IsBalance
		{
            get { return this.GridType == GridType.Balance; }
		}

		public bool IsOrder
		{
            get { return this.GridType == GridType.Order; }
		}

		public bool IsSubmit
		{
			get { return IsOrder && order.SubmitColumns; }
		}

		public bool IsStatus
		{
			get { return IsOrder && order.StatusColumns; }
		}
		
		public bool SingleAccount
		{
			get
            {
                // && binds tighter than ||, so each account option counts only for its own grid
                // type, and balance grids give false.
                return (IsOrder    && order.SameAccountForAll ||
                        IsPosition && position.SameAccountForAll);
            }
		}

		public bool IsPosition
		{
			get { return this.GridType == GridType.Position; }
		}

		public int NumRows
		{
			get
			{
                // Balance grids report 0. Order and position grids report their control's value,
                // which the designer limits to 1 through 10000.
                if (IsOrder)    return order.NumRows;
                if (IsPosition) return position.NumRows;
                return 0;
			}
		}

		private void cbGridType_SelectedIndexChanged(object sender, EventArgs e)
		{
            // All three panels share one location, so exactly one is left visible.
            order.Visible       = this.GridType == GridType.Order;
            position.Visible    = this.GridType == GridType.Position;
            balance.Visible     = this.GridType == GridType.Balance;
		}
	}
}

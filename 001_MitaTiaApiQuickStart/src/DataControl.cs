/*
 * Captures data blocks raised by the static MessageAppEx.OnData event and lists each one in a
 * drop-down, labelled with time, kind and item. It shows the selected block as a grid. Events that
 * arrive off the UI thread are posted back to it through BeginInvoke, and the handler then appends
 * a Thunk and selects it. That selection fires the handler that rebuilds the grid through toTable,
 * which expands every record into one row per vector position, sized by getMaxVectorLength and
 * filled by getVectorPart. Clear resets both the list and the cap counter, and Dispose detaches
 * from the static event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

using MitaTia.Api.Data;
using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart
{
    public class DataControl : UserControl
    {
        /// <summary>
        /// The same delegate is subscribed to MessageAppEx.OnData, passed to BeginInvoke so the
        /// posted call lands back in _log_OnData on the UI thread, and removed in Dispose.
        /// </summary>
        private EventHandler<LogDataEventArgs> _onData;
        private GroupBox groupBox1;
        private DataGridView dataGridView1;
        private Label label1;
        /// <summary>
        /// Only background deliveries increment it and only Clear lowers it, so once 39 have been
        /// posted, further background events are dropped until Clear, whatever the list holds.
        /// </summary>
        private int _numItems = 0; // number of request+response+advise buffers cached in this control
        private const int MAX_ITEMS = 40; // maximum number of request+response+advise buffers cached in this control
        /// <summary>
        /// The record counter is incremented before this comparison, so at most 999 records of a
        /// block are rendered.
        /// </summary>
        private const int MAX_ROWS = 1000; // maximum number of rows (data vectors+scalars) parsed from a buffer
        private ComboBox cbItem;
        private IContainer components;

        public DataControl()
        {
            InitializeComponent();

            _onData = new EventHandler<LogDataEventArgs>(_log_OnData);

            _delOnData = new DelOnData(_log_OnData);
            // Subscribing to a static event keeps this control reachable from it until Dispose
            // removes the handler.
            MessageAppEx.OnData += _onData;
        }

        public void Clear()
        {
            dataGridView1.DataSource = null;
            cbItem.Items.Clear();
            // Interlocked keeps the reset consistent with increments made on the event-raising
            // thread.
            Interlocked.Exchange(ref _numItems, 0);
        }

        private void _log_OnData(object sender, LogDataEventArgs args)
        {
            // Background calls only count and re-post; the drop-down is touched only in the
            // UI-thread branch.
            if (InvokeRequired)
            {
                if (Interlocked.Increment(ref _numItems) < MAX_ITEMS)
                    BeginInvoke(_onData, sender, args);
            }
            else
            {
                // This second cap applies to the list itself and also covers events raised on the
                // UI thread, which skip the counter.
                if (cbItem.Items.Count < MAX_ITEMS)
                {
                    // Any type other than ExecutionRequest or RequestData keeps the ADV label.
                    string tag = "ADV";
                    if (args.Type == LogDataEventArgs.DataType.ExecutionRequest)
                        tag = "POKE";
                    else if (args.Type == LogDataEventArgs.DataType.RequestData)
                        tag = "REQ";

                    cbItem.Items.Add(new Thunk(tag, args.Item, args.Data));
                    // Selecting the new entry raises SelectedIndexChanged, so the grid switches to
                    // the most recent capture.
                    cbItem.SelectedIndex = cbItem.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Builds an all-string grid whose first row holds field names, because columns are named
        /// by field ID. For example, a record with one scalar field and an IntVec of 3 elements
        /// yields four grid rows: the scalar text beside "(VECTOR)", then the three ints with the
        /// scalar column blank.
        /// </summary>
        private DataTable toTable(IDataBlock block)
        {
            DataTable table = new DataTable();
            Dictionary<int, DataColumn> cols = new Dictionary<int, DataColumn>();
            DataRow hdrRow = table.NewRow();
            table.Rows.Add(hdrRow);

            // For each scalar+vector value within each field in each row, create a cell tagged with the field ID, and its field
            // name.
            int nr = 0;
            foreach (IRow row in block)
            {
                nr++;
                if (nr >= MAX_ROWS)
                    break;

                // Render each vector element as one row of a grid.  Have to create this horrible cross product of
                // all column fields, and vector entries across all columns :).  But this displays the data for MitaTia.
                int maxLen = getMaxVectorLength(row);

                // The inclusive bound gives maxLen+1 rows: position 0 for scalars and vector
                // markers, and positions 1..maxLen for elements. A record with only scalars gives
                // one row.
                for (int vi = 0; vi <= maxLen; vi++)
                {
                    DataRow tableRow = table.NewRow();
                    table.Rows.Add(tableRow);

                    // We add the extra 0'th vector entry in to display the field types (i.e. "Character Vector", "Int Vector") next
                    // to the field name instead of the cell value.
                    foreach (IField fld in row)
                    {
                        DataColumn dataCol;
                        int fieldID = fld.FieldInfo.ID;
                        // A column is created the first time its field ID is seen and its name is
                        // written into the header row. Fields that first appear in later records
                        // therefore leave empty cells in earlier rows.
                        if (!cols.TryGetValue(fieldID, out dataCol))
                        {
                            string fieldName = fld.FieldInfo.Name;

                            dataCol = new DataColumn(fieldID.ToString());
                            table.Columns.Add(dataCol);
                            hdrRow[dataCol] = fieldName;
                            cols[fieldID] = dataCol;
                        }

                        tableRow[dataCol] = getVectorPart(fld, vi);
                    }
                }                
            }

            return table;
        }

        // Find the largest vector length across all vectors in this row.
        private int getMaxVectorLength(IRow row)
        {
            // Scalar fields and unlisted types don't change the result, so a record without
            // vectors yields 0.
            int maxLen = 0;
            foreach (IField fld in row)
            {
                switch (fld.Type)
                {
                    case FieldType.DateVec:
                        maxLen = Math.Max(maxLen, fld.DateVectorValue.Length);
                        break;

                    case FieldType.TimeVec:
                        maxLen = Math.Max(maxLen, fld.TimeVectorValue.Length);
                        break;

                    case FieldType.DoubleVec:
                        maxLen = Math.Max(maxLen, fld.DoubleVectorValue.Length);
                        break;

                    case FieldType.IntVec:
                        maxLen = Math.Max(maxLen, fld.IntVectorValue.Length);
                        break;

                    case FieldType.PriceVec:
                        maxLen = Math.Max(maxLen, fld.PriceVectorValue.Length);
                        break;

                    case FieldType.StringVec:
                        maxLen = Math.Max(maxLen, fld.StringVectorValue.Length);
                        break;
                }
            }

            return maxLen;
        }

        /// <summary>
        /// Maps grid position n to a cell string. Position 0 shows a scalar through ToString or a
        /// vector as a marker. Position n shows element n-1 of a vector, or an empty string when
        /// that vector is shorter or the field is scalar.
        /// </summary>
        private string getVectorPart(IField fld, int n)
        {
            FieldType fldType;
            if (n == 0)
            {
                fldType = fld.Type;
                switch (fldType)
                {
                    case FieldType.DateVec:
                    case FieldType.TimeVec:
                    case FieldType.DoubleVec:
                    case FieldType.IntVec:
                    case FieldType.PriceVec:
                    case FieldType.StringVec:
                        return "(VECTOR)";
                }

                return fld.ToString();
            }

            int localN = n - 1;
            fldType = fld.Type;
            switch (fldType)
            {
                case FieldType.DateVec:
                    if (localN >= fld.DateVectorValue.Length)
                        return "";
                    // ToShortDateString follows the current culture's date format.
                    return fld.DateVectorValue[localN].ToShortDateString();

                case FieldType.TimeVec:
                    if (localN >= fld.TimeVectorValue.Length)
                        return "";
                    return fld.TimeVectorValue[localN].ToString();

                case FieldType.DoubleVec:
                    if (localN >= fld.DoubleVectorValue.Length)
                        return "";
                    return fld.DoubleVectorValue[localN].ToString();

                case FieldType.IntVec:
                    if (localN >= fld.IntVectorValue.Length)
                        return "";
                    return fld.IntVectorValue[localN].ToString();

                case FieldType.PriceVec:
                    if (localN >= fld.PriceVectorValue.Length)
                        return "";
                    return fld.PriceVectorValue[localN].ToString();

                case FieldType.StringVec:
                    if (localN >= fld.StringVectorValue.Length)
                        return "";
                    return fld.StringVectorValue[localN];
            }

            // Scalar fields reach this line for every position past 0, so each scalar value
            // appears once per record.
            return "";
        }

        // Wrap the block of received data with a capture label so we can display the captured data block in the drop-down
        // control.
        private class Thunk
        {
            public IDataBlock Block;
            public string Item;
            private string _label;

            public Thunk(string tag, string item, IDataBlock block)
            {
                Block = block;
                Item = item;
                // The time is taken when the block is captured, not when it is shown.
                _label = String.Format("{0} [{1}] {2}", DateTime.Now.ToShortTimeString(), tag, item);
            }

            /// <summary>
            /// ComboBox displays items through ToString, so this label is the drop-down text.
            /// </summary>
            public override string ToString()
            {
                return _label;
            }
        };

        private void cbItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            Thunk thunk = cbItem.SelectedItem as Thunk;
            // SelectedItem is null when nothing is selected, so the grid is left as it is.
            if (thunk == null)
                return;

            // The table is rebuilt on every selection rather than cached.
            dataGridView1.DataSource = toTable(thunk.Block);  
        }

        private delegate void DelOnData(object sender, LogDataEventArgs args);
        private DelOnData _delOnData;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // Removing the handler stops the static event from holding this control and
                // posting BeginInvoke calls to it after disposal.
                MessageAppEx.OnData -= _onData;
            }
            
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbItem = new System.Windows.Forms.ComboBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbItem);
            this.groupBox1.Controls.Add(this.dataGridView1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(261, 233);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Data Received:";
            // 
            // cbItem
            // 
            this.cbItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbItem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbItem.FormattingEnabled = true;
            this.cbItem.Location = new System.Drawing.Point(42, 26);
            this.cbItem.Name = "cbItem";
            this.cbItem.Size = new System.Drawing.Size(213, 21);
            this.cbItem.TabIndex = 3;
            this.cbItem.SelectedIndexChanged += new System.EventHandler(this.cbItem_SelectedIndexChanged);
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(9, 53);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(246, 174);
            this.dataGridView1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Item:";
            // 
            // DataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "DataControl";
            this.Size = new System.Drawing.Size(261, 233);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

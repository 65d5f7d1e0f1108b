namespace MitaTiaApiQuickStart.Examples.OrderBook
{
    partial class OrderBookForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_accountsTreeView = new System.Windows.Forms.TreeView();
            this.m_ordersGrid = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_livePendingCheckBox = new System.Windows.Forms.CheckBox();
            this._newOrderButton = new System.Windows.Forms.Button();
            this._detailedRadioButton = new System.Windows.Forms.RadioButton();
            this._summaryRadioButton = new System.Windows.Forms.RadioButton();
            this.lblStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ordersGrid)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.m_accountsTreeView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_ordersGrid);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new System.Drawing.Size(1184, 762);
            this.splitContainer1.SplitterDistance = 142;
            this.splitContainer1.TabIndex = 0;
            // 
            // m_accountsTreeView
            // 
            this.m_accountsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_accountsTreeView.HideSelection = false;
            this.m_accountsTreeView.Location = new System.Drawing.Point(0, 0);
            this.m_accountsTreeView.Name = "m_accountsTreeView";
            this.m_accountsTreeView.Size = new System.Drawing.Size(142, 762);
            this.m_accountsTreeView.TabIndex = 0;
            this.m_accountsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Accounts_AfterSelect);
            // 
            // m_ordersGrid
            // 
            this.m_ordersGrid.AllowUserToAddRows = false;
            this.m_ordersGrid.AllowUserToDeleteRows = false;
            this.m_ordersGrid.AllowUserToOrderColumns = true;
            this.m_ordersGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_ordersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ordersGrid.Location = new System.Drawing.Point(0, 42);
            this.m_ordersGrid.MultiSelect = false;
            this.m_ordersGrid.Name = "m_ordersGrid";
            this.m_ordersGrid.ReadOnly = true;
            this.m_ordersGrid.Size = new System.Drawing.Size(1038, 720);
            this.m_ordersGrid.TabIndex = 0;
            this.m_ordersGrid.RowHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.ViewChangeOrder);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblStatus);
            this.panel1.Controls.Add(this.m_livePendingCheckBox);
            this.panel1.Controls.Add(this._newOrderButton);
            this.panel1.Controls.Add(this._detailedRadioButton);
            this.panel1.Controls.Add(this._summaryRadioButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1038, 42);
            this.panel1.TabIndex = 1;
            // 
            // m_livePendingCheckBox
            // 
            this.m_livePendingCheckBox.AutoSize = true;
            this.m_livePendingCheckBox.Checked = true;
            this.m_livePendingCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_livePendingCheckBox.Location = new System.Drawing.Point(248, 13);
            this.m_livePendingCheckBox.Name = "m_livePendingCheckBox";
            this.m_livePendingCheckBox.Size = new System.Drawing.Size(96, 17);
            this.m_livePendingCheckBox.TabIndex = 3;
            this.m_livePendingCheckBox.Text = "Live \\ Pending";
            this.m_livePendingCheckBox.UseVisualStyleBackColor = true;
            this.m_livePendingCheckBox.CheckedChanged += new System.EventHandler(this.RefreshOrderBook);
            // 
            // _newOrderButton
            // 
            this._newOrderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._newOrderButton.Enabled = false;
            this._newOrderButton.Location = new System.Drawing.Point(927, 9);
            this._newOrderButton.Name = "_newOrderButton";
            this._newOrderButton.Size = new System.Drawing.Size(99, 23);
            this._newOrderButton.TabIndex = 2;
            this._newOrderButton.Text = "New Order";
            this._newOrderButton.UseVisualStyleBackColor = true;
            this._newOrderButton.Click += new System.EventHandler(this.NewOrder);
            // 
            // _detailedRadioButton
            // 
            this._detailedRadioButton.AutoSize = true;
            this._detailedRadioButton.Location = new System.Drawing.Point(83, 12);
            this._detailedRadioButton.Name = "_detailedRadioButton";
            this._detailedRadioButton.Size = new System.Drawing.Size(64, 17);
            this._detailedRadioButton.TabIndex = 1;
            this._detailedRadioButton.Text = "Detailed";
            this._detailedRadioButton.UseVisualStyleBackColor = true;
            this._detailedRadioButton.CheckedChanged += new System.EventHandler(this.ChangeView);
            // 
            // _summaryRadioButton
            // 
            this._summaryRadioButton.AutoSize = true;
            this._summaryRadioButton.Checked = true;
            this._summaryRadioButton.Location = new System.Drawing.Point(9, 12);
            this._summaryRadioButton.Name = "_summaryRadioButton";
            this._summaryRadioButton.Size = new System.Drawing.Size(68, 17);
            this._summaryRadioButton.TabIndex = 0;
            this._summaryRadioButton.TabStop = true;
            this._summaryRadioButton.Text = "Summary";
            this._summaryRadioButton.UseVisualStyleBackColor = true;
            this._summaryRadioButton.CheckedChanged += new System.EventHandler(this.ChangeView);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(440, 16);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(47, 13);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "lblStatus";
            // 
            // OrderBookForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1184, 762);
            this.Controls.Add(this.splitContainer1);
            this.Name = "OrderBookForm";
            this.Text = "OrderBook Example - Mitatia API";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ordersGrid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView m_accountsTreeView;
        private System.Windows.Forms.DataGridView m_ordersGrid;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _newOrderButton;
        private System.Windows.Forms.RadioButton _detailedRadioButton;
        private System.Windows.Forms.RadioButton _summaryRadioButton;
        private System.Windows.Forms.CheckBox m_livePendingCheckBox;
        private System.Windows.Forms.Label lblStatus;
    }
}

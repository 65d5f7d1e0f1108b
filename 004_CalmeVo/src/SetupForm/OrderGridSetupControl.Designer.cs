using System;

namespace CalmeVo.SetupForm
{
	partial class OrderGridSetupControl
	{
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbTrades = new System.Windows.Forms.RadioButton();
            this.rbEvents = new System.Windows.Forms.RadioButton();
            this.rbStatus = new System.Windows.Forms.RadioButton();
            this.gbOrderFieldGroups = new System.Windows.Forms.GroupBox();
            this.cbOrderStatus = new System.Windows.Forms.CheckBox();
            this.cbSubmitOrder = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbMostRecent = new System.Windows.Forms.RadioButton();
            this.rbOrderId = new System.Windows.Forms.RadioButton();
            this.rbSymbol = new System.Windows.Forms.RadioButton();
            this.gbSubmitOrder = new System.Windows.Forms.GroupBox();
            this.cbSameAccountForAll = new System.Windows.Forms.CheckBox();
            this.gbNumRows = new System.Windows.Forms.GroupBox();
            this.nbrNumRows = new System.Windows.Forms.NumericUpDown();
            this.groupBox2.SuspendLayout();
            this.gbOrderFieldGroups.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbSubmitOrder.SuspendLayout();
            this.gbNumRows.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nbrNumRows)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbTrades);
            this.groupBox2.Controls.Add(this.rbEvents);
            this.groupBox2.Controls.Add(this.rbStatus);
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(216, 105);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Record Type";
            // 
            // rbTrades
            // 
            this.rbTrades.AutoSize = true;
            this.rbTrades.Location = new System.Drawing.Point(6, 65);
            this.rbTrades.Name = "rbTrades";
            this.rbTrades.Size = new System.Drawing.Size(101, 17);
            this.rbTrades.TabIndex = 5;
            this.rbTrades.TabStop = true;
            this.rbTrades.Text = "Executions Only";
            this.rbTrades.UseVisualStyleBackColor = true;
            this.rbTrades.CheckedChanged += new System.EventHandler(this.rbStatus_CheckedChanged);
            // 
            // rbEvents
            // 
            this.rbEvents.AutoSize = true;
            this.rbEvents.Location = new System.Drawing.Point(6, 42);
            this.rbEvents.Name = "rbEvents";
            this.rbEvents.Size = new System.Drawing.Size(101, 17);
            this.rbEvents.TabIndex = 2;
            this.rbEvents.TabStop = true;
            this.rbEvents.Text = "All Order Events";
            this.rbEvents.UseVisualStyleBackColor = true;
            this.rbEvents.CheckedChanged += new System.EventHandler(this.rbStatus_CheckedChanged);
            // 
            // rbStatus
            // 
            this.rbStatus.AutoSize = true;
            this.rbStatus.Checked = true;
            this.rbStatus.Location = new System.Drawing.Point(6, 19);
            this.rbStatus.Name = "rbStatus";
            this.rbStatus.Size = new System.Drawing.Size(56, 17);
            this.rbStatus.TabIndex = 0;
            this.rbStatus.TabStop = true;
            this.rbStatus.Text = "Orders";
            this.rbStatus.UseVisualStyleBackColor = true;
            this.rbStatus.CheckedChanged += new System.EventHandler(this.rbStatus_CheckedChanged);
            // 
            // gbOrderFieldGroups
            // 
            this.gbOrderFieldGroups.Controls.Add(this.cbOrderStatus);
            this.gbOrderFieldGroups.Controls.Add(this.cbSubmitOrder);
            this.gbOrderFieldGroups.Location = new System.Drawing.Point(222, 0);
            this.gbOrderFieldGroups.Name = "gbOrderFieldGroups";
            this.gbOrderFieldGroups.Size = new System.Drawing.Size(181, 82);
            this.gbOrderFieldGroups.TabIndex = 3;
            this.gbOrderFieldGroups.TabStop = false;
            this.gbOrderFieldGroups.Text = "Order Field Groups";
            // 
            // cbOrderStatus
            // 
            this.cbOrderStatus.AutoSize = true;
            this.cbOrderStatus.Checked = true;
            this.cbOrderStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbOrderStatus.Location = new System.Drawing.Point(6, 43);
            this.cbOrderStatus.Name = "cbOrderStatus";
            this.cbOrderStatus.Size = new System.Drawing.Size(85, 17);
            this.cbOrderStatus.TabIndex = 1;
            this.cbOrderStatus.Text = "Order Status";
            this.cbOrderStatus.UseVisualStyleBackColor = true;
            // 
            // cbSubmitOrder
            // 
            this.cbSubmitOrder.AutoSize = true;
            this.cbSubmitOrder.Checked = true;
            this.cbSubmitOrder.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSubmitOrder.Location = new System.Drawing.Point(6, 19);
            this.cbSubmitOrder.Name = "cbSubmitOrder";
            this.cbSubmitOrder.Size = new System.Drawing.Size(79, 17);
            this.cbSubmitOrder.TabIndex = 0;
            this.cbSubmitOrder.Text = "Order Entry";
            this.cbSubmitOrder.UseVisualStyleBackColor = true;
            this.cbSubmitOrder.CheckedChanged += new System.EventHandler(this.cbSubmitOrder_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbMostRecent);
            this.groupBox1.Controls.Add(this.rbOrderId);
            this.groupBox1.Controls.Add(this.rbSymbol);
            this.groupBox1.Location = new System.Drawing.Point(0, 111);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(216, 96);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Layout";
            // 
            // rbMostRecent
            // 
            this.rbMostRecent.AutoSize = true;
            this.rbMostRecent.Location = new System.Drawing.Point(6, 65);
            this.rbMostRecent.Name = "rbMostRecent";
            this.rbMostRecent.Size = new System.Drawing.Size(108, 17);
            this.rbMostRecent.TabIndex = 3;
            this.rbMostRecent.TabStop = true;
            this.rbMostRecent.Text = "Most Recent First";
            this.rbMostRecent.UseVisualStyleBackColor = true;
            this.rbMostRecent.CheckedChanged += new System.EventHandler(this.rbSymbol_CheckedChanged);
            // 
            // rbOrderId
            // 
            this.rbOrderId.AutoSize = true;
            this.rbOrderId.Location = new System.Drawing.Point(6, 42);
            this.rbOrderId.Name = "rbOrderId";
            this.rbOrderId.Size = new System.Drawing.Size(84, 17);
            this.rbOrderId.TabIndex = 2;
            this.rbOrderId.TabStop = true;
            this.rbOrderId.Text = "Order Status";
            this.rbOrderId.UseVisualStyleBackColor = true;
            this.rbOrderId.CheckedChanged += new System.EventHandler(this.rbSymbol_CheckedChanged);
            // 
            // rbSymbol
            // 
            this.rbSymbol.AutoSize = true;
            this.rbSymbol.Checked = true;
            this.rbSymbol.Location = new System.Drawing.Point(6, 19);
            this.rbSymbol.Name = "rbSymbol";
            this.rbSymbol.Size = new System.Drawing.Size(78, 17);
            this.rbSymbol.TabIndex = 0;
            this.rbSymbol.TabStop = true;
            this.rbSymbol.Text = "Order Entry";
            this.rbSymbol.UseVisualStyleBackColor = true;
            this.rbSymbol.CheckedChanged += new System.EventHandler(this.rbSymbol_CheckedChanged);
            // 
            // gbSubmitOrder
            // 
            this.gbSubmitOrder.Controls.Add(this.cbSameAccountForAll);
            this.gbSubmitOrder.Location = new System.Drawing.Point(222, 88);
            this.gbSubmitOrder.Name = "gbSubmitOrder";
            this.gbSubmitOrder.Size = new System.Drawing.Size(181, 59);
            this.gbSubmitOrder.TabIndex = 4;
            this.gbSubmitOrder.TabStop = false;
            this.gbSubmitOrder.Text = "Submit Order Options";
            // 
            // cbSameAccountForAll
            // 
            this.cbSameAccountForAll.AutoSize = true;
            this.cbSameAccountForAll.Location = new System.Drawing.Point(6, 19);
            this.cbSameAccountForAll.Name = "cbSameAccountForAll";
            this.cbSameAccountForAll.Size = new System.Drawing.Size(128, 17);
            this.cbSameAccountForAll.TabIndex = 0;
            this.cbSameAccountForAll.Text = "Same Account For All";
            this.cbSameAccountForAll.UseVisualStyleBackColor = true;
            // 
            // gbNumRows
            // 
            this.gbNumRows.Controls.Add(this.nbrNumRows);
            this.gbNumRows.Location = new System.Drawing.Point(222, 153);
            this.gbNumRows.Name = "gbNumRows";
            this.gbNumRows.Size = new System.Drawing.Size(181, 54);
            this.gbNumRows.TabIndex = 5;
            this.gbNumRows.TabStop = false;
            this.gbNumRows.Text = "#Rows To Show";
            // 
            // nbrNumRows
            // 
            this.nbrNumRows.Location = new System.Drawing.Point(6, 23);
            this.nbrNumRows.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.nbrNumRows.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nbrNumRows.Name = "nbrNumRows";
            this.nbrNumRows.Size = new System.Drawing.Size(120, 20);
            this.nbrNumRows.TabIndex = 0;
            this.nbrNumRows.ThousandsSeparator = true;
            this.nbrNumRows.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // OrderGridSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbNumRows);
            this.Controls.Add(this.gbSubmitOrder);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gbOrderFieldGroups);
            this.Controls.Add(this.groupBox2);
            this.Name = "OrderGridSetupControl";
            this.Size = new System.Drawing.Size(450, 319);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.gbOrderFieldGroups.ResumeLayout(false);
            this.gbOrderFieldGroups.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbSubmitOrder.ResumeLayout(false);
            this.gbSubmitOrder.PerformLayout();
            this.gbNumRows.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nbrNumRows)).EndInit();
            this.ResumeLayout(false);
        }

		#endregion
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbTrades;
        private System.Windows.Forms.RadioButton rbEvents;
        private System.Windows.Forms.RadioButton rbStatus;
        private System.Windows.Forms.GroupBox gbOrderFieldGroups;
        private System.Windows.Forms.CheckBox cbOrderStatus;
        private System.Windows.Forms.CheckBox cbSubmitOrder;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbOrderId;
        private System.Windows.Forms.RadioButton rbSymbol;
        private System.Windows.Forms.RadioButton rbMostRecent;
        private System.Windows.Forms.GroupBox gbSubmitOrder;
        private System.Windows.Forms.CheckBox cbSameAccountForAll;
        private System.Windows.Forms.GroupBox gbNumRows;
        private System.Windows.Forms.NumericUpDown nbrNumRows;
	}
}

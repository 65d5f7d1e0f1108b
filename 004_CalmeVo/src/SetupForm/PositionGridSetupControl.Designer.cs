using System;
using System.Collections.Generic;

namespace CalmeVo.SetupForm
{
	partial class PositionGridSetupControl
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbAlphabetic = new System.Windows.Forms.RadioButton();
            this.rbSymbol = new System.Windows.Forms.RadioButton();
            this.gbSubmitOrder = new System.Windows.Forms.GroupBox();
            this.cbSameAccountForAll = new System.Windows.Forms.CheckBox();
            this.gbNumRows = new System.Windows.Forms.GroupBox();
            this.nbrNumRows = new System.Windows.Forms.NumericUpDown();
            this.rbCurrent = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.gbSubmitOrder.SuspendLayout();
            this.gbNumRows.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nbrNumRows)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbAlphabetic);
            this.groupBox1.Controls.Add(this.rbSymbol);
            this.groupBox1.Location = new System.Drawing.Point(0, 65);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(216, 71);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Layout";
            // 
            // rbAlphabetic
            // 
            this.rbAlphabetic.AutoSize = true;
            this.rbAlphabetic.Checked = true;
            this.rbAlphabetic.Location = new System.Drawing.Point(6, 19);
            this.rbAlphabetic.Name = "rbAlphabetic";
            this.rbAlphabetic.Size = new System.Drawing.Size(134, 17);
            this.rbAlphabetic.TabIndex = 2;
            this.rbAlphabetic.TabStop = true;
            this.rbAlphabetic.Text = "All Symbols, Alphabetic";
            this.rbAlphabetic.UseVisualStyleBackColor = true;
            // 
            // rbSymbol
            // 
            this.rbSymbol.AutoSize = true;
            this.rbSymbol.Location = new System.Drawing.Point(6, 42);
            this.rbSymbol.Name = "rbSymbol";
            this.rbSymbol.Size = new System.Drawing.Size(105, 17);
            this.rbSymbol.TabIndex = 0;
            this.rbSymbol.Text = "Specific Symbols";
            this.rbSymbol.UseVisualStyleBackColor = true;
            this.rbSymbol.CheckedChanged += new System.EventHandler(this.rbSymbol_CheckedChanged);
            // 
            // gbSubmitOrder
            // 
            this.gbSubmitOrder.Controls.Add(this.cbSameAccountForAll);
            this.gbSubmitOrder.Location = new System.Drawing.Point(222, 0);
            this.gbSubmitOrder.Name = "gbSubmitOrder";
            this.gbSubmitOrder.Size = new System.Drawing.Size(181, 59);
            this.gbSubmitOrder.TabIndex = 8;
            this.gbSubmitOrder.TabStop = false;
            this.gbSubmitOrder.Text = "Position List Options";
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
            this.gbNumRows.Location = new System.Drawing.Point(222, 65);
            this.gbNumRows.Name = "gbNumRows";
            this.gbNumRows.Size = new System.Drawing.Size(181, 54);
            this.gbNumRows.TabIndex = 9;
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
            // rbCurrent
            // 
            this.rbCurrent.AutoSize = true;
            this.rbCurrent.Checked = true;
            this.rbCurrent.Location = new System.Drawing.Point(6, 19);
            this.rbCurrent.Name = "rbCurrent";
            this.rbCurrent.Size = new System.Drawing.Size(104, 17);
            this.rbCurrent.TabIndex = 0;
            this.rbCurrent.TabStop = true;
            this.rbCurrent.Text = "Current Positions";
            this.rbCurrent.UseVisualStyleBackColor = true;
            this.rbCurrent.CheckedChanged += new System.EventHandler(this.rbCurrent_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbCurrent);
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(216, 59);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Record Type";
            // 
            // PositionGridSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbNumRows);
            this.Controls.Add(this.gbSubmitOrder);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "PositionGridSetupControl";
            this.Size = new System.Drawing.Size(410, 238);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbSubmitOrder.ResumeLayout(false);
            this.gbSubmitOrder.PerformLayout();
            this.gbNumRows.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nbrNumRows)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbAlphabetic;
        private System.Windows.Forms.RadioButton rbSymbol;
        private System.Windows.Forms.GroupBox gbSubmitOrder;
        private System.Windows.Forms.CheckBox cbSameAccountForAll;
        private System.Windows.Forms.GroupBox gbNumRows;
        private System.Windows.Forms.NumericUpDown nbrNumRows;
        private System.Windows.Forms.RadioButton rbCurrent;
        private System.Windows.Forms.GroupBox groupBox2;
	}
}

using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalmeVo.SetupForm
{
	partial class GridSetupForm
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbGridType = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.position = new CalmeVo.SetupForm.PositionGridSetupControl();
            this.balance = new CalmeVo.SetupForm.BalanceGridSetupControl();
            this.order = new CalmeVo.SetupForm.OrderGridSetupControl();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbGridType);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(243, 54);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Grid Type";
            // 
            // cbGridType
            // 
            this.cbGridType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGridType.FormattingEnabled = true;
            this.cbGridType.Location = new System.Drawing.Point(6, 19);
            this.cbGridType.Name = "cbGridType";
            this.cbGridType.Size = new System.Drawing.Size(180, 21);
            this.cbGridType.TabIndex = 0;
            this.cbGridType.SelectedIndexChanged += new System.EventHandler(this.cbGridType_SelectedIndexChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(268, 340);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 30);
            this.button1.TabIndex = 3;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(350, 340);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 30);
            this.button2.TabIndex = 4;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // position
            // 
            this.position.Location = new System.Drawing.Point(12, 77);
            this.position.Name = "position";
            this.position.Size = new System.Drawing.Size(410, 238);
            this.position.TabIndex = 9;
            // 
            // balance
            // 
            this.balance.Location = new System.Drawing.Point(12, 77);
            this.balance.Name = "balance";
            this.balance.Size = new System.Drawing.Size(410, 238);
            this.balance.TabIndex = 8;
            // 
            // order
            // 
            this.order.Location = new System.Drawing.Point(12, 77);
            this.order.Name = "order";
            this.order.Size = new System.Drawing.Size(410, 238);
            this.order.TabIndex = 7;
            // 
            // GridSetupForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(438, 383);
            this.Controls.Add(this.position);
            this.Controls.Add(this.balance);
            this.Controls.Add(this.order);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GridSetupForm";
            this.Text = "Setup Trading";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ComboBox cbGridType;
        private OrderGridSetupControl order;
        private BalanceGridSetupControl balance;
        private PositionGridSetupControl position;
	}
}

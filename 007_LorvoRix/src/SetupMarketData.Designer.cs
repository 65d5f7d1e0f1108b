namespace LorvoRix
{
    partial class SetupMarketData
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
            this.grpType = new System.Windows.Forms.GroupBox();
            this.rbQuotes = new System.Windows.Forms.RadioButton();
            this.rbChains = new System.Windows.Forms.RadioButton();
            this.grpSymbols = new System.Windows.Forms.GroupBox();
            this.txtSymbol = new System.Windows.Forms.TextBox();
            this.lstSymbols = new System.Windows.Forms.ListBox();
            this.btnDeleteSymbol = new System.Windows.Forms.Button();
            this.grpChain = new System.Windows.Forms.GroupBox();
            this.lblRootSymbol = new System.Windows.Forms.Label();
            this.txtRootSymbol = new System.Windows.Forms.TextBox();
            this.lblChainType = new System.Windows.Forms.Label();
            this.cmbChainType = new System.Windows.Forms.ComboBox();
            this.lblRows = new System.Windows.Forms.Label();
            this.edtRows = new System.Windows.Forms.NumericUpDown();
            this.lblFilters = new System.Windows.Forms.Label();
            this.txtFilter1 = new System.Windows.Forms.TextBox();
            this.txtFilter2 = new System.Windows.Forms.TextBox();
            this.txtFilter3 = new System.Windows.Forms.TextBox();
            this.grpFields = new System.Windows.Forms.GroupBox();
            this.txtField = new System.Windows.Forms.TextBox();
            this.lstFields = new System.Windows.Forms.ListBox();
            this.btnDeleteField = new System.Windows.Forms.Button();
            this.grpLayout = new System.Windows.Forms.GroupBox();
            this.rdbVertical = new System.Windows.Forms.RadioButton();
            this.rdbHorizontal = new System.Windows.Forms.RadioButton();
            this.chkUseCellReference = new System.Windows.Forms.CheckBox();
            this.Ok = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.grpType.SuspendLayout();
            this.grpSymbols.SuspendLayout();
            this.grpChain.SuspendLayout();
            this.grpFields.SuspendLayout();
            this.grpLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtRows)).BeginInit();
            this.SuspendLayout();
            // 
            // grpType
            // 
            this.grpType.Controls.Add(this.rbQuotes);
            this.grpType.Controls.Add(this.rbChains);
            this.grpType.Location = new System.Drawing.Point(12, 12);
            this.grpType.Name = "grpType";
            this.grpType.Size = new System.Drawing.Size(436, 48);
            this.grpType.TabIndex = 0;
            this.grpType.TabStop = false;
            this.grpType.Text = "Data Type";
            // 
            // rbQuotes
            // 
            this.rbQuotes.AutoSize = true;
            this.rbQuotes.Location = new System.Drawing.Point(16, 20);
            this.rbQuotes.Name = "rbQuotes";
            this.rbQuotes.Size = new System.Drawing.Size(59, 17);
            this.rbQuotes.TabIndex = 0;
            this.rbQuotes.TabStop = true;
            this.rbQuotes.Text = "Quotes";
            this.rbQuotes.UseVisualStyleBackColor = true;
            this.rbQuotes.CheckedChanged += new System.EventHandler(this.rbType_CheckedChanged);
            // 
            // rbChains
            // 
            this.rbChains.AutoSize = true;
            this.rbChains.Location = new System.Drawing.Point(120, 20);
            this.rbChains.Name = "rbChains";
            this.rbChains.Size = new System.Drawing.Size(57, 17);
            this.rbChains.TabIndex = 1;
            this.rbChains.TabStop = true;
            this.rbChains.Text = "Chains";
            this.rbChains.UseVisualStyleBackColor = true;
            this.rbChains.CheckedChanged += new System.EventHandler(this.rbType_CheckedChanged);
            // 
            // grpSymbols
            // 
            this.grpSymbols.Controls.Add(this.txtSymbol);
            this.grpSymbols.Controls.Add(this.lstSymbols);
            this.grpSymbols.Controls.Add(this.btnDeleteSymbol);
            this.grpSymbols.Location = new System.Drawing.Point(12, 66);
            this.grpSymbols.Name = "grpSymbols";
            this.grpSymbols.Size = new System.Drawing.Size(210, 178);
            this.grpSymbols.TabIndex = 1;
            this.grpSymbols.TabStop = false;
            this.grpSymbols.Text = "Symbols";
            // 
            // txtSymbol
            // 
            this.txtSymbol.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtSymbol.Location = new System.Drawing.Point(8, 19);
            this.txtSymbol.Name = "txtSymbol";
            this.txtSymbol.Size = new System.Drawing.Size(194, 20);
            this.txtSymbol.TabIndex = 0;
            // 
            // lstSymbols
            // 
            this.lstSymbols.FormattingEnabled = true;
            this.lstSymbols.Location = new System.Drawing.Point(8, 45);
            this.lstSymbols.Name = "lstSymbols";
            this.lstSymbols.Size = new System.Drawing.Size(194, 95);
            this.lstSymbols.TabIndex = 1;
            // 
            // btnDeleteSymbol
            // 
            this.btnDeleteSymbol.Location = new System.Drawing.Point(127, 146);
            this.btnDeleteSymbol.Name = "btnDeleteSymbol";
            this.btnDeleteSymbol.Size = new System.Drawing.Size(75, 24);
            this.btnDeleteSymbol.TabIndex = 2;
            this.btnDeleteSymbol.Text = "Delete";
            this.btnDeleteSymbol.UseVisualStyleBackColor = true;
            this.btnDeleteSymbol.Click += new System.EventHandler(this.btnDeleteSymbol_Click);
            // 
            // grpChain
            // 
            this.grpChain.Controls.Add(this.lblRootSymbol);
            this.grpChain.Controls.Add(this.txtRootSymbol);
            this.grpChain.Controls.Add(this.lblChainType);
            this.grpChain.Controls.Add(this.cmbChainType);
            this.grpChain.Controls.Add(this.lblRows);
            this.grpChain.Controls.Add(this.edtRows);
            this.grpChain.Controls.Add(this.lblFilters);
            this.grpChain.Controls.Add(this.txtFilter1);
            this.grpChain.Controls.Add(this.txtFilter2);
            this.grpChain.Controls.Add(this.txtFilter3);
            this.grpChain.Location = new System.Drawing.Point(12, 250);
            this.grpChain.Name = "grpChain";
            this.grpChain.Size = new System.Drawing.Size(210, 130);
            this.grpChain.TabIndex = 2;
            this.grpChain.TabStop = false;
            this.grpChain.Text = "Chain";
            // 
            // lblRootSymbol
            // 
            this.lblRootSymbol.AutoSize = true;
            this.lblRootSymbol.Location = new System.Drawing.Point(8, 22);
            this.lblRootSymbol.Name = "lblRootSymbol";
            this.lblRootSymbol.Size = new System.Drawing.Size(67, 13);
            this.lblRootSymbol.TabIndex = 0;
            this.lblRootSymbol.Text = "Root Symbol";
            // 
            // txtRootSymbol
            // 
            this.txtRootSymbol.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtRootSymbol.Location = new System.Drawing.Point(82, 19);
            this.txtRootSymbol.Name = "txtRootSymbol";
            this.txtRootSymbol.Size = new System.Drawing.Size(120, 20);
            this.txtRootSymbol.TabIndex = 1;
            // 
            // lblChainType
            // 
            this.lblChainType.AutoSize = true;
            this.lblChainType.Location = new System.Drawing.Point(8, 48);
            this.lblChainType.Name = "lblChainType";
            this.lblChainType.Size = new System.Drawing.Size(31, 13);
            this.lblChainType.TabIndex = 2;
            this.lblChainType.Text = "Type";
            // 
            // cmbChainType
            // 
            this.cmbChainType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbChainType.FormattingEnabled = true;
            this.cmbChainType.Items.AddRange(new object[] {
            "FUTURE",
            "OPTION",
            "SYMBOL"});
            this.cmbChainType.Location = new System.Drawing.Point(82, 45);
            this.cmbChainType.Name = "cmbChainType";
            this.cmbChainType.Size = new System.Drawing.Size(120, 21);
            this.cmbChainType.TabIndex = 3;
            // 
            // lblRows
            // 
            this.lblRows.AutoSize = true;
            this.lblRows.Location = new System.Drawing.Point(8, 75);
            this.lblRows.Name = "lblRows";
            this.lblRows.Size = new System.Drawing.Size(34, 13);
            this.lblRows.TabIndex = 4;
            this.lblRows.Text = "Rows";
            // 
            // edtRows
            // 
            this.edtRows.Location = new System.Drawing.Point(82, 72);
            this.edtRows.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.edtRows.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtRows.Name = "edtRows";
            this.edtRows.Size = new System.Drawing.Size(60, 20);
            this.edtRows.TabIndex = 5;
            this.edtRows.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lblFilters
            // 
            this.lblFilters.AutoSize = true;
            this.lblFilters.Location = new System.Drawing.Point(8, 102);
            this.lblFilters.Name = "lblFilters";
            this.lblFilters.Size = new System.Drawing.Size(34, 13);
            this.lblFilters.TabIndex = 6;
            this.lblFilters.Text = "Filters";
            // 
            // txtFilter1
            // 
            this.txtFilter1.Location = new System.Drawing.Point(82, 99);
            this.txtFilter1.Name = "txtFilter1";
            this.txtFilter1.Size = new System.Drawing.Size(38, 20);
            this.txtFilter1.TabIndex = 7;
            // 
            // txtFilter2
            // 
            this.txtFilter2.Location = new System.Drawing.Point(123, 99);
            this.txtFilter2.Name = "txtFilter2";
            this.txtFilter2.Size = new System.Drawing.Size(38, 20);
            this.txtFilter2.TabIndex = 8;
            // 
            // txtFilter3
            // 
            this.txtFilter3.Location = new System.Drawing.Point(164, 99);
            this.txtFilter3.Name = "txtFilter3";
            this.txtFilter3.Size = new System.Drawing.Size(38, 20);
            this.txtFilter3.TabIndex = 9;
            // 
            // grpFields
            // 
            this.grpFields.Controls.Add(this.txtField);
            this.grpFields.Controls.Add(this.lstFields);
            this.grpFields.Controls.Add(this.btnDeleteField);
            this.grpFields.Location = new System.Drawing.Point(238, 66);
            this.grpFields.Name = "grpFields";
            this.grpFields.Size = new System.Drawing.Size(210, 178);
            this.grpFields.TabIndex = 3;
            this.grpFields.TabStop = false;
            this.grpFields.Text = "Fields";
            // 
            // txtField
            // 
            this.txtField.Location = new System.Drawing.Point(8, 19);
            this.txtField.Name = "txtField";
            this.txtField.Size = new System.Drawing.Size(194, 20);
            this.txtField.TabIndex = 0;
            // 
            // lstFields
            // 
            this.lstFields.FormattingEnabled = true;
            this.lstFields.Location = new System.Drawing.Point(8, 45);
            this.lstFields.Name = "lstFields";
            this.lstFields.Size = new System.Drawing.Size(194, 95);
            this.lstFields.TabIndex = 1;
            // 
            // btnDeleteField
            // 
            this.btnDeleteField.Location = new System.Drawing.Point(127, 146);
            this.btnDeleteField.Name = "btnDeleteField";
            this.btnDeleteField.Size = new System.Drawing.Size(75, 24);
            this.btnDeleteField.TabIndex = 2;
            this.btnDeleteField.Text = "Delete";
            this.btnDeleteField.UseVisualStyleBackColor = true;
            this.btnDeleteField.Click += new System.EventHandler(this.btnDeleteField_Click);
            // 
            // grpLayout
            // 
            this.grpLayout.Controls.Add(this.rdbVertical);
            this.grpLayout.Controls.Add(this.rdbHorizontal);
            this.grpLayout.Location = new System.Drawing.Point(238, 250);
            this.grpLayout.Name = "grpLayout";
            this.grpLayout.Size = new System.Drawing.Size(210, 72);
            this.grpLayout.TabIndex = 4;
            this.grpLayout.TabStop = false;
            this.grpLayout.Text = "Layout";
            // 
            // rdbVertical
            // 
            this.rdbVertical.AutoSize = true;
            this.rdbVertical.Location = new System.Drawing.Point(8, 20);
            this.rdbVertical.Name = "rdbVertical";
            this.rdbVertical.Size = new System.Drawing.Size(160, 17);
            this.rdbVertical.TabIndex = 0;
            this.rdbVertical.TabStop = true;
            this.rdbVertical.Text = "Symbols down, fields across";
            this.rdbVertical.UseVisualStyleBackColor = true;
            // 
            // rdbHorizontal
            // 
            this.rdbHorizontal.AutoSize = true;
            this.rdbHorizontal.Location = new System.Drawing.Point(8, 44);
            this.rdbHorizontal.Name = "rdbHorizontal";
            this.rdbHorizontal.Size = new System.Drawing.Size(160, 17);
            this.rdbHorizontal.TabIndex = 1;
            this.rdbHorizontal.TabStop = true;
            this.rdbHorizontal.Text = "Symbols across, fields down";
            this.rdbHorizontal.UseVisualStyleBackColor = true;
            // 
            // chkUseCellReference
            // 
            this.chkUseCellReference.AutoSize = true;
            this.chkUseCellReference.Location = new System.Drawing.Point(246, 332);
            this.chkUseCellReference.Name = "chkUseCellReference";
            this.chkUseCellReference.Size = new System.Drawing.Size(190, 17);
            this.chkUseCellReference.TabIndex = 5;
            this.chkUseCellReference.Text = "Reference symbols and fields by cell";
            this.chkUseCellReference.UseVisualStyleBackColor = true;
            // 
            // Ok
            // 
            this.Ok.Location = new System.Drawing.Point(292, 392);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 26);
            this.Ok.TabIndex = 6;
            this.Ok.Text = "OK";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(373, 392);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 26);
            this.Cancel.TabIndex = 7;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // SetupMarketData
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(460, 430);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.chkUseCellReference);
            this.Controls.Add(this.grpLayout);
            this.Controls.Add(this.grpFields);
            this.Controls.Add(this.grpChain);
            this.Controls.Add(this.grpSymbols);
            this.Controls.Add(this.grpType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupMarketData";
            this.Text = "Setup Market Data";
            this.Load += new System.EventHandler(this.OnLoad);
            this.grpType.ResumeLayout(false);
            this.grpType.PerformLayout();
            this.grpSymbols.ResumeLayout(false);
            this.grpSymbols.PerformLayout();
            this.grpChain.ResumeLayout(false);
            this.grpChain.PerformLayout();
            this.grpFields.ResumeLayout(false);
            this.grpFields.PerformLayout();
            this.grpLayout.ResumeLayout(false);
            this.grpLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtRows)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox grpType;
        private System.Windows.Forms.RadioButton rbQuotes;
        private System.Windows.Forms.RadioButton rbChains;
        private System.Windows.Forms.GroupBox grpSymbols;
        private System.Windows.Forms.TextBox txtSymbol;
        private System.Windows.Forms.ListBox lstSymbols;
        private System.Windows.Forms.Button btnDeleteSymbol;
        private System.Windows.Forms.GroupBox grpChain;
        private System.Windows.Forms.Label lblRootSymbol;
        private System.Windows.Forms.TextBox txtRootSymbol;
        private System.Windows.Forms.Label lblChainType;
        private System.Windows.Forms.ComboBox cmbChainType;
        private System.Windows.Forms.Label lblRows;
        private System.Windows.Forms.NumericUpDown edtRows;
        private System.Windows.Forms.Label lblFilters;
        private System.Windows.Forms.TextBox txtFilter1;
        private System.Windows.Forms.TextBox txtFilter2;
        private System.Windows.Forms.TextBox txtFilter3;
        private System.Windows.Forms.GroupBox grpFields;
        private System.Windows.Forms.TextBox txtField;
        private System.Windows.Forms.ListBox lstFields;
        private System.Windows.Forms.Button btnDeleteField;
        private System.Windows.Forms.GroupBox grpLayout;
        private System.Windows.Forms.RadioButton rdbVertical;
        private System.Windows.Forms.RadioButton rdbHorizontal;
        private System.Windows.Forms.CheckBox chkUseCellReference;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.Button Cancel;
    }
}

namespace MitaTiaApiQuickStart.Examples.WinFormExamples
{
    partial class OptionSymbologyForm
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
            this.lblRoot = new System.Windows.Forms.Label();
            this.lblExpiration = new System.Windows.Forms.Label();
            this.lblPutCall = new System.Windows.Forms.Label();
            this.lblStrike = new System.Windows.Forms.Label();
            this.lblSymbol = new System.Windows.Forms.Label();
            this.txtRoot = new System.Windows.Forms.TextBox();
            this.dtpExpiration = new System.Windows.Forms.DateTimePicker();
            this.cmbPutCall = new System.Windows.Forms.ComboBox();
            this.txtStrike = new System.Windows.Forms.TextBox();
            this.txtSymbol = new System.Windows.Forms.TextBox();
            this.btnToSymbol = new System.Windows.Forms.Button();
            this.btnToFields = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblError = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblRoot
            // 
            this.lblRoot.AutoSize = true;
            this.lblRoot.Location = new System.Drawing.Point(12, 15);
            this.lblRoot.Name = "lblRoot";
            this.lblRoot.Size = new System.Drawing.Size(33, 13);
            this.lblRoot.TabIndex = 0;
            this.lblRoot.Text = "Root:";
            // 
            // lblExpiration
            // 
            this.lblExpiration.AutoSize = true;
            this.lblExpiration.Location = new System.Drawing.Point(12, 42);
            this.lblExpiration.Name = "lblExpiration";
            this.lblExpiration.Size = new System.Drawing.Size(56, 13);
            this.lblExpiration.TabIndex = 2;
            this.lblExpiration.Text = "Expiration:";
            // 
            // lblPutCall
            // 
            this.lblPutCall.AutoSize = true;
            this.lblPutCall.Location = new System.Drawing.Point(12, 69);
            this.lblPutCall.Name = "lblPutCall";
            this.lblPutCall.Size = new System.Drawing.Size(50, 13);
            this.lblPutCall.TabIndex = 4;
            this.lblPutCall.Text = "Put/Call:";
            // 
            // lblStrike
            // 
            this.lblStrike.AutoSize = true;
            this.lblStrike.Location = new System.Drawing.Point(12, 96);
            this.lblStrike.Name = "lblStrike";
            this.lblStrike.Size = new System.Drawing.Size(37, 13);
            this.lblStrike.TabIndex = 6;
            this.lblStrike.Text = "Strike:";
            // 
            // lblSymbol
            // 
            this.lblSymbol.AutoSize = true;
            this.lblSymbol.Location = new System.Drawing.Point(12, 160);
            this.lblSymbol.Name = "lblSymbol";
            this.lblSymbol.Size = new System.Drawing.Size(44, 13);
            this.lblSymbol.TabIndex = 9;
            this.lblSymbol.Text = "Symbol:";
            // 
            // txtRoot
            // 
            this.txtRoot.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtRoot.Location = new System.Drawing.Point(80, 12);
            this.txtRoot.Name = "txtRoot";
            this.txtRoot.Size = new System.Drawing.Size(200, 20);
            this.txtRoot.TabIndex = 1;
            // 
            // dtpExpiration
            // 
            this.dtpExpiration.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpExpiration.Location = new System.Drawing.Point(80, 39);
            this.dtpExpiration.Name = "dtpExpiration";
            this.dtpExpiration.Size = new System.Drawing.Size(200, 20);
            this.dtpExpiration.TabIndex = 3;
            // 
            // cmbPutCall
            // 
            this.cmbPutCall.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPutCall.FormattingEnabled = true;
            this.cmbPutCall.Location = new System.Drawing.Point(80, 66);
            this.cmbPutCall.Name = "cmbPutCall";
            this.cmbPutCall.Size = new System.Drawing.Size(200, 21);
            this.cmbPutCall.TabIndex = 5;
            // 
            // txtStrike
            // 
            this.txtStrike.Location = new System.Drawing.Point(80, 93);
            this.txtStrike.Name = "txtStrike";
            this.txtStrike.Size = new System.Drawing.Size(200, 20);
            this.txtStrike.TabIndex = 7;
            // 
            // btnToSymbol
            // 
            this.btnToSymbol.Location = new System.Drawing.Point(80, 122);
            this.btnToSymbol.Name = "btnToSymbol";
            this.btnToSymbol.Size = new System.Drawing.Size(97, 23);
            this.btnToSymbol.TabIndex = 8;
            this.btnToSymbol.Text = "To Symbol";
            this.btnToSymbol.UseVisualStyleBackColor = true;
            this.btnToSymbol.Click += new System.EventHandler(this.btnToSymbol_Click);
            // 
            // txtSymbol
            // 
            this.txtSymbol.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtSymbol.Location = new System.Drawing.Point(80, 157);
            this.txtSymbol.Name = "txtSymbol";
            this.txtSymbol.Size = new System.Drawing.Size(200, 20);
            this.txtSymbol.TabIndex = 10;
            // 
            // btnToFields
            // 
            this.btnToFields.Location = new System.Drawing.Point(183, 122);
            this.btnToFields.Name = "btnToFields";
            this.btnToFields.Size = new System.Drawing.Size(97, 23);
            this.btnToFields.TabIndex = 11;
            this.btnToFields.Text = "To Fields";
            this.btnToFields.UseVisualStyleBackColor = true;
            this.btnToFields.Click += new System.EventHandler(this.btnToFields_Click);
            // 
            // lblError
            // 
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(12, 186);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(268, 30);
            this.lblError.TabIndex = 12;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(205, 222);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 13;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // OptionSymbologyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(292, 257);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.btnToFields);
            this.Controls.Add(this.txtSymbol);
            this.Controls.Add(this.lblSymbol);
            this.Controls.Add(this.btnToSymbol);
            this.Controls.Add(this.txtStrike);
            this.Controls.Add(this.lblStrike);
            this.Controls.Add(this.cmbPutCall);
            this.Controls.Add(this.lblPutCall);
            this.Controls.Add(this.dtpExpiration);
            this.Controls.Add(this.lblExpiration);
            this.Controls.Add(this.txtRoot);
            this.Controls.Add(this.lblRoot);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionSymbologyForm";
            this.ShowInTaskbar = false;
            this.Text = "Options Symbology Example";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblRoot;
        private System.Windows.Forms.Label lblExpiration;
        private System.Windows.Forms.Label lblPutCall;
        private System.Windows.Forms.Label lblStrike;
        private System.Windows.Forms.Label lblSymbol;
        private System.Windows.Forms.TextBox txtRoot;
        private System.Windows.Forms.DateTimePicker dtpExpiration;
        private System.Windows.Forms.ComboBox cmbPutCall;
        private System.Windows.Forms.TextBox txtStrike;
        private System.Windows.Forms.TextBox txtSymbol;
        private System.Windows.Forms.Button btnToSymbol;
        private System.Windows.Forms.Button btnToFields;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblError;
    }
}

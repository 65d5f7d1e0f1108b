/*
 * A settings dialog that edits two values the caller reads back afterwards: an update interval and
 * a keep-saved-values flag. The interval is stored as -1 for manual refresh, 0 for as often as
 * possible, or a positive custom number of milliseconds. Callers set Interval and KeepDefaults
 * before showing the dialog. Loading copies them into the controls, OK writes the controls back
 * into them, and Cancel leaves both properties unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorvoRix
{
    public class Configurator : Form
    {
        private System.ComponentModel.IContainer components;
        private NumericUpDown ctrlNumInterval;
        private Button btnOK;
        private Button btnCancel;
        private Label label1;
        private ToolTip MyToolTip;
        private GroupBox grpInterval;
        private RadioButton rdbCustom;
        private RadioButton rdbExcelDefault;
        private RadioButton rdbManual;
        private CheckBox cbKeepDefaults;

        public int Interval
        {
            get;
            set;
        }

        public bool KeepDefaults
        {
            get;
            set;
        }

        public Configurator()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Manual is checked first. If neither Manual nor as-often-as-possible is checked, the
            // spinner value is taken, so Custom needs no test of its own.
            if (rdbManual.Checked == true)
                Interval = -1;
            else if (rdbExcelDefault.Checked == true)
                Interval = 0;
            else
                Interval = (int)ctrlNumInterval.Value;

            KeepDefaults = cbKeepDefaults.Checked;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            rdbCustom.Checked = false;
            rdbExcelDefault.Checked = false;
            rdbManual.Checked = false;

            cbKeepDefaults.Checked = KeepDefaults;
            // Interval must lie between the spinner's Minimum and Maximum, because NumericUpDown
            // throws when Value is set outside that range.
            ctrlNumInterval.Value = Convert.ToDecimal(Interval);
            if (Interval < 0)
                rdbManual.Checked = true;
            else if (Interval == 0)
                rdbExcelDefault.Checked = true;
            else
                rdbCustom.Checked = true;
            // Called directly because CheckedChanged fires only when Custom changes state. A load
            // that leaves Custom unchecked would otherwise leave the spinner in its default
            // enabled state.
            OnRdbCustom_CheckedChanged(sender, e);
            ctrlNumInterval.Value = Convert.ToDecimal(Interval);

            MyToolTip.SetToolTip(rdbCustom, "User define interval.");
            MyToolTip.SetToolTip(rdbManual, "Updates when refresh button is clicked or Application.RTD.Refresh is called.");
            MyToolTip.SetToolTip(rdbExcelDefault, "Update as often as possible.");
            MyToolTip.SetToolTip(ctrlNumInterval, "RTD Throttle Interval: 0 = Update as often possible.");
        }

        /// <summary>
        /// The spinner can be edited only while Custom is selected.
        /// </summary>
        private void OnRdbCustom_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbCustom.Checked)
                ctrlNumInterval.Enabled = true;
            else
                ctrlNumInterval.Enabled = false;
        }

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configurator));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.MyToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpInterval = new System.Windows.Forms.GroupBox();
            this.rdbCustom = new System.Windows.Forms.RadioButton();
            this.rdbExcelDefault = new System.Windows.Forms.RadioButton();
            this.rdbManual = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.ctrlNumInterval = new System.Windows.Forms.NumericUpDown();
            this.cbKeepDefaults = new System.Windows.Forms.CheckBox();
            this.grpInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctrlNumInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(139, 146);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(70, 30);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(211, 146);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(70, 30);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // grpInterval
            // 
            this.grpInterval.Controls.Add(this.rdbCustom);
            this.grpInterval.Controls.Add(this.rdbExcelDefault);
            this.grpInterval.Controls.Add(this.rdbManual);
            this.grpInterval.Controls.Add(this.label1);
            this.grpInterval.Controls.Add(this.ctrlNumInterval);
            this.grpInterval.Location = new System.Drawing.Point(3, 5);
            this.grpInterval.Name = "grpInterval";
            this.grpInterval.Size = new System.Drawing.Size(278, 123);
            this.grpInterval.TabIndex = 0;
            this.grpInterval.TabStop = false;
            this.grpInterval.Text = "Update Interval";
            // 
            // rdbCustom
            // 
            this.rdbCustom.AutoSize = true;
            this.rdbCustom.Location = new System.Drawing.Point(22, 87);
            this.rdbCustom.Name = "rdbCustom";
            this.rdbCustom.Size = new System.Drawing.Size(60, 17);
            this.rdbCustom.TabIndex = 2;
            this.rdbCustom.TabStop = true;
            this.rdbCustom.Text = "Custom";
            this.rdbCustom.UseVisualStyleBackColor = true;
            this.rdbCustom.CheckedChanged += new System.EventHandler(this.OnRdbCustom_CheckedChanged);
            // 
            // rdbExcelDefault
            // 
            this.rdbExcelDefault.AutoSize = true;
            this.rdbExcelDefault.Location = new System.Drawing.Point(22, 59);
            this.rdbExcelDefault.Name = "rdbExcelDefault";
            this.rdbExcelDefault.Size = new System.Drawing.Size(119, 17);
            this.rdbExcelDefault.TabIndex = 1;
            this.rdbExcelDefault.TabStop = true;
            this.rdbExcelDefault.Text = "As often as possible";
            this.rdbExcelDefault.UseVisualStyleBackColor = true;
            // 
            // rdbManual
            // 
            this.rdbManual.AutoSize = true;
            this.rdbManual.Location = new System.Drawing.Point(22, 31);
            this.rdbManual.Name = "rdbManual";
            this.rdbManual.Size = new System.Drawing.Size(159, 17);
            this.rdbManual.TabIndex = 0;
            this.rdbManual.TabStop = true;
            this.rdbManual.Text = "Manual (Update on Refresh)";
            this.rdbManual.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(168, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "milliseconds";
            // 
            // ctrlNumInterval
            // 
            this.ctrlNumInterval.Increment = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.ctrlNumInterval.Location = new System.Drawing.Point(88, 87);
            this.ctrlNumInterval.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this.ctrlNumInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.ctrlNumInterval.Name = "ctrlNumInterval";
            this.ctrlNumInterval.Size = new System.Drawing.Size(74, 20);
            this.ctrlNumInterval.TabIndex = 3;
            // 
            // cbKeepDefaults
            // 
            this.cbKeepDefaults.AutoSize = true;
            this.cbKeepDefaults.Location = new System.Drawing.Point(5, 130);
            this.cbKeepDefaults.Name = "cbKeepDefaults";
            this.cbKeepDefaults.Size = new System.Drawing.Size(119, 17);
            this.cbKeepDefaults.Text = "Keep Saved Values on Startup(Requires Restart)";
            this.cbKeepDefaults.UseVisualStyleBackColor = true;
            // 
            // Configurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(285, 185);
            this.Controls.Add(this.grpInterval);
            this.Controls.Add(this.cbKeepDefaults);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configurator";
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.OnLoad);
            this.grpInterval.ResumeLayout(false);
            this.grpInterval.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctrlNumInterval)).EndInit();
            this.ResumeLayout(false);

        }
    }
}

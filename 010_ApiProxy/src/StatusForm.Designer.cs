namespace ApiProxy
{
    partial class StatusForm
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
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblConnected = new System.Windows.Forms.Label();
            this.lblNumLive = new System.Windows.Forms.Label();
            this.lblNumOrdersSent = new System.Windows.Forms.Label();
            this.lblNumChangesSent = new System.Windows.Forms.Label();
            this.lblNumCancelsSent = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Status:";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 31);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Live orders:";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 53);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Orders sent:";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 75);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Changes sent:";
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 97);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(74, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Cancels sent:";
            //
            // lblConnected
            //
            this.lblConnected.AutoSize = true;
            this.lblConnected.Location = new System.Drawing.Point(110, 9);
            this.lblConnected.Name = "lblConnected";
            this.lblConnected.Size = new System.Drawing.Size(0, 13);
            this.lblConnected.TabIndex = 5;
            //
            // lblNumLive
            //
            this.lblNumLive.AutoSize = true;
            this.lblNumLive.Location = new System.Drawing.Point(110, 31);
            this.lblNumLive.Name = "lblNumLive";
            this.lblNumLive.Size = new System.Drawing.Size(0, 13);
            this.lblNumLive.TabIndex = 6;
            //
            // lblNumOrdersSent
            //
            this.lblNumOrdersSent.AutoSize = true;
            this.lblNumOrdersSent.Location = new System.Drawing.Point(110, 53);
            this.lblNumOrdersSent.Name = "lblNumOrdersSent";
            this.lblNumOrdersSent.Size = new System.Drawing.Size(0, 13);
            this.lblNumOrdersSent.TabIndex = 7;
            //
            // lblNumChangesSent
            //
            this.lblNumChangesSent.AutoSize = true;
            this.lblNumChangesSent.Location = new System.Drawing.Point(110, 75);
            this.lblNumChangesSent.Name = "lblNumChangesSent";
            this.lblNumChangesSent.Size = new System.Drawing.Size(0, 13);
            this.lblNumChangesSent.TabIndex = 8;
            //
            // lblNumCancelsSent
            //
            this.lblNumCancelsSent.AutoSize = true;
            this.lblNumCancelsSent.Location = new System.Drawing.Point(110, 97);
            this.lblNumCancelsSent.Name = "lblNumCancelsSent";
            this.lblNumCancelsSent.Size = new System.Drawing.Size(0, 13);
            this.lblNumCancelsSent.TabIndex = 9;
            //
            // timer
            //
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            //
            // StatusForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(224, 121);
            this.Controls.Add(this.lblNumCancelsSent);
            this.Controls.Add(this.lblNumChangesSent);
            this.Controls.Add(this.lblNumOrdersSent);
            this.Controls.Add(this.lblNumLive);
            this.Controls.Add(this.lblConnected);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "StatusForm";
            this.Text = "ApiProxy Order Entry";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StatusForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblConnected;
        private System.Windows.Forms.Label lblNumLive;
        private System.Windows.Forms.Label lblNumOrdersSent;
        private System.Windows.Forms.Label lblNumChangesSent;
        private System.Windows.Forms.Label lblNumCancelsSent;
        private System.Windows.Forms.Timer timer;
    }
}

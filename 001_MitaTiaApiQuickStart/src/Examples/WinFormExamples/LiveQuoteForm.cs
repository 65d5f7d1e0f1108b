using System;
using System.Windows.Forms;
using System.Drawing;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Livequote;

namespace MitaTiaApiQuickStart.Examples.WinFormExamples {
    /// <summary>
    /// This form example illustrates how to stream quote and trade data for a symbol.
    /// </summary>
    public class LiveQuoteForm : Form {
        ToolkitApp _app;
        String _symbol;
        LiveQuoteTable _table; // the live quote table

        private System.ComponentModel.IContainer components = null;
        private Button btnExit;
        private ListBox listBox1;

        public LiveQuoteForm (ToolkitApp app, string symbol) {
            _app = app;
            _symbol = symbol;

            InitializeComponent();
        }

        /// <summary>
        /// Run when form is loaded
        /// </summary>
        private void LiveQuoteForm_Load(object sender, EventArgs e) {
            // The table is created on Load rather than in the constructor, because Start(this)
            // needs the form's window handle, which exists by the time Load runs.
            _table = new LiveQuoteTable(_app);

            // the stuct (BAT = bid ask trade) defines which fields we want
            string tql = _table.TqlForBidAskTrade(_symbol);
            _table.WantData(tql, true, true);
            _table.OnData += _table_OnData;
            _table.OnDead += _table_OnDead;
            _table.OnLive += _table_OnLive;
            _table.OnAck += _table_OnAck;
            _table.Start(this);      // Passes this the form handle to the table. 
                                     // This is used for synchronization
                                     // This is optional.  If the form handle is not provided then 
                                     // the data events will occur on a different thread
        }

        /// <summary>
        /// Log message to list box
        /// </summary>
        void Log (String stFmt, params object[] args) {
            // This touches the ListBox, so it must run on the UI thread; table events reach it
            // there because Start was given the form. At most 9 lines are kept: after the 10th
            // add, the oldest is removed.
            String stMsg = DateTime.Now.ToShortTimeString() + ": " + String.Format(stFmt, args);
            listBox1.Items.Add(stMsg);
            while (listBox1.Items.Count >= 10) {
                listBox1.Items.RemoveAt(0);
            }
        }

        /// <summary>
        /// Raised when connected OK
        /// </summary>
        private void _table_OnLive(object sender, System.EventArgs e) {
            Log("CONNECTED OK");
        }

        /// <summary>
        /// Raised when connection failed or was lost
        /// </summary>
        private void _table_OnDead(object sender, EventArgs e) {
            Log("CONNECTION FAILED OR LOST");
        }

        /// <summary>
        /// Raised when data arrives
        /// </summary>
        private void _table_OnData(object sender, DataEventArgs<LivequoteRecord> e) {
            foreach (var r in e) {
                // One record can log both a trade line and a quote line. Ask is printed whenever
                // Bid has a value, and it shows as empty if Ask has none.
                if (r.Trdprc1.HasValue) {
                    Log ("TRADE {0}", r.Trdprc1);
                }
                if (r.Bid.HasValue) {
                    Log("BID {0} ASK {1}", r.Bid, r.Ask);
                }
            }
        }

        private void btnExit_Click(object sender, EventArgs e) {
            // The table is disposed here, not in Dispose(bool). With ControlBox off, this button
            // is the only way to close the form; setting DialogResult closes the modal dialog.
            _table.Dispose();
            _table = null;
            DialogResult = DialogResult.OK;
        }

        private void _table_OnAck(object sender, System.EventArgs e) {
            Log("CONNECTING..");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.btnExit = new Button();
            this.listBox1 = new ListBox();
            this.SuspendLayout();
            // 
            // btnExit
            // 
            this.btnExit.Location = new Point(283, 250);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new Size(75, 23);
            this.btnExit.TabIndex = 0;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new Point(12, 12);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new Size(346, 225);
            this.listBox1.TabIndex = 1;
            // 
            // LiveQuoteForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(370, 285);
            this.ControlBox = false;
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.btnExit);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LiveQuoteForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Livequote Form Example";
            this.Load += new EventHandler(this.LiveQuoteForm_Load);
            this.ResumeLayout(false);
        }
    }
}

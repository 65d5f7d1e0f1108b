/*
 * Shows messages raised through MessageAppEx.OnLog in a list box, stamped with the local time, and
 * lets the user clear the list, save it to a text file or view one entry by double-click. The
 * constructor subscribes the handler and Dispose unsubscribes the same stored delegate. Calls from
 * other threads are passed to the UI thread with BeginInvoke, after a throttle that drops bursts
 * of closely spaced messages. On the UI thread the same handler formats the line, appends it and
 * selects it so the newest entry stays in view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MitaTia.Api.Application;

namespace MitaTiaApiQuickStart
{
    public class LogControl : UserControl
    {
        public LogControl()
        {
            InitializeComponent();
            // Kept in a field so Dispose removes exactly this delegate instance from the event.
            _onText = log_OnText;
            // A DelOnText delegate over the same method, used as the BeginInvoke target so the
            // call re-enters log_OnText on the UI thread.
            _delOnText = log_OnText;
            MessageAppEx.OnLog += _onText;
        }

        public void Clear()
        {
            // Reuses the button handler, whose arguments go unused, so passing null is enough.
            btnClear_Click(null, null);
        }

        private void log_OnText(object sender, LogTextEventArgs args)
        {
            // On the marshalled call this is read again, so the shown time is when the UI thread
            // handles the message, not when it was logged.
            DateTime xTime = DateTime.Now;

            // log comes in on a different thread. If we're not in the UI
            // thread, we need to use this handy "invoke" method to get there...
            //
            if (InvokeRequired)
            {
                // *** RACE CONDITION *** The MR.NET server likes to spew progress messages.
                // Even though the UI can handle it, the Windows message queue for this control
                // can get backed up to the point where it can take many seconds for the message
                // loop to get back to emptying the queue.
                //
                // We first prevent this for filling up indefinitely by throttling messages.
                // Second, we give the user some visual indication of this by posting a
                // throttling notice to the log.
                //
                double idle = (xTime - _lastInput).TotalSeconds;
                // Updated even for messages that end up dropped, so a steady stream keeps
                // throttling until a gap of at least one second.
                _lastInput = xTime;
                if (idle < 1)
                {
                    // In a burst, messages 1 to 19 get through; the 20th posts the throttling
                    // notice and, like every later one, is dropped.
                    int n = Interlocked.Increment(ref _num);
                    if (n == 20)
                        this.BeginInvoke(_delOnText, new object[] { sender, new LogTextEventArgs(Severity.Info, "(TOO MANY MESSAGES -- THROTTLING DISPLAY)") });
                    if (n >= 20)
                        return;
                }
                else
                {
                    // A gap of a second or more resets the count, and this message is shown.
                    Interlocked.Exchange(ref _num, 0);
                }

                // BeginInvoke does not wait, so the logging thread is not blocked by the UI; on
                // the UI thread the same arguments take the else branch below.
                this.BeginInvoke(_delOnText, new[] { sender, args });
            }
            else
            {
                string xText = string.Format("{0:00}:{1:00}:{2:00}    {3}", xTime.Hour, xTime.Minute, xTime.Second, args.Text);

                lbLog.Items.Add(xText);
                // Selecting the last item scrolls the list so the newest line is visible.
                lbLog.SelectedIndex = lbLog.Items.Count - 1;
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            lbLog.Items.Clear();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            var xSfd = new SaveFileDialog { Filter = "Text Files (*.txt)|*.txt" };
            if (xSfd.ShowDialog(this) != DialogResult.OK)
                return;

            try
            {
                using (var xStream = new System.IO.StreamWriter(xSfd.FileName))
                {
                    // Each list item becomes one line; the using block closes the file even if a
                    // write throws, and the exception's message is then shown.
                    foreach (string xItem in lbLog.Items)
                        xStream.WriteLine("{0}", xItem);
                }
            }
            catch (Exception xE)
            {
                MessageBox.Show(xE.Message);
            }
        }

        private void lbLog_DoubleClick(object sender, EventArgs e)
        {
            object xItem = lbLog.SelectedItem;
            if (xItem != null)
                MessageBox.Show(xItem.ToString(), "Log Detail", MessageBoxButtons.OK);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // OnLog is accessed through the type, so without this the event would keep calling
                // into a disposed control.
                MessageAppEx.OnLog -= _onText;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.lbLog = new System.Windows.Forms.ListBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnSave);
            this.groupBox1.Controls.Add(this.btnClear);
            this.groupBox1.Controls.Add(this.lbLog);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(302, 286);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Activity Log";
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSave.Location = new System.Drawing.Point(148, 250);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClear.Location = new System.Drawing.Point(54, 250);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 1;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // lbLog
            // 
            this.lbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLog.FormattingEnabled = true;
            this.lbLog.Location = new System.Drawing.Point(6, 19);
            this.lbLog.Name = "lbLog";
            this.lbLog.Size = new System.Drawing.Size(290, 225);
            this.lbLog.TabIndex = 0;
            this.lbLog.DoubleClick += new System.EventHandler(this.lbLog_DoubleClick);
            // 
            // LogControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "LogControl";
            this.Size = new System.Drawing.Size(302, 286);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region Private Members

        private EventHandler<LogTextEventArgs> _onText;
        private DelOnText _delOnText;
        /// <summary>
        /// Number of consecutive messages each under a second after the previous one, changed with
        /// Interlocked because logging threads call in.
        /// </summary>
        private int _num = 0;
        private DateTime _lastInput = DateTime.MinValue;

        private IContainer components = null;
        private GroupBox groupBox1;
        private ListBox lbLog;
        private Button btnSave;
        private Button btnClear;

        private delegate void DelOnText(object sender, LogTextEventArgs args);

        #endregion
    }
}

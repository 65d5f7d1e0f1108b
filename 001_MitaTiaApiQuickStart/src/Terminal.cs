/*
 * A read-only, multiline, green-on-black text box with a monospaced font that appends lines, keeps
 * the newest in view and raises OnEnter when Return is pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MitaTiaApiQuickStart
{
    class Terminal : TextBox
    {
        public event EventHandler<EventArgs> OnEnter;

        public Terminal()
        {
            Multiline = true;
            BackColor = Color.Black;
            ForeColor = Color.Green;

            Font = new Font(FontFamily.GenericMonospace, 12);

            ScrollBars = ScrollBars.Both;
            WordWrap = false;
            ReadOnly = true;
        }

        /// <summary>
        /// base.OnKeyDown is not called; the handler is copied to a local so an unsubscribe on
        /// another thread cannot null it between the check and the call.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                var xEvt = OnEnter;
                if (xEvt != null) xEvt(this, EventArgs.Empty);
            }
        }

        public void WriteLine(string st)
        {
            // Each call rebuilds the whole Text; moving the caret to the end and scrolling keeps
            // the last line visible.
            Text += st + "\r\n";
            SelectionStart = Text.Length;
            ScrollToCaret();
        }
    }
}

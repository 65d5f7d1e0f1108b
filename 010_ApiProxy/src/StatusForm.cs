using System;
using System.Windows.Forms;

using ApiProxy.Entry;

namespace ApiProxy {
  /// <summary>
  /// Status window of the order-entry book: connection state and the book's counters, refreshed
  /// once a second. Closing it by the user only hides it; ReallyClose ends it.
  /// </summary>
  public partial class StatusForm : Form {
    readonly IEntryBook _book;
    bool _reallyClose;

    public StatusForm(IEntryBook book) {
      _book = book;
      InitializeComponent();
      UpdateStatus();
    }

    void UpdateStatus() {
      lblConnected.Text = _book.Connected ? "Connected" : "Disconnected";
      lblNumLive.Text = _book.NumLive.ToString();
      lblNumOrdersSent.Text = _book.NumOrdersSent.ToString();
      lblNumChangesSent.Text = _book.NumChangesSent.ToString();
      lblNumCancelsSent.Text = _book.NumCancelsSent.ToString();
    }

    void timer_Tick(object sender, EventArgs e) {
      UpdateStatus();
    }

    void StatusForm_FormClosing(object sender, FormClosingEventArgs e) {
      if (!_reallyClose && e.CloseReason == CloseReason.UserClosing) {
        e.Cancel = true;
        Hide();
      }
    }

    /// <summary>
    /// Called from the thread that stops the runner, so the close is handed to the form's own thread.
    /// A window that is closed already is left alone.
    /// </summary>
    public void ReallyClose() {
      if (!IsHandleCreated)
        return;
      _reallyClose = true;
      if (InvokeRequired) {
        BeginInvoke(new MethodInvoker(Close));
      } else {
        Close();
      }
    }
  }
}

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

using ApiProxy.Entry;

namespace ApiProxy {
  [ComVisible(false)]
  class StatusFormRunner {
    private static StatusFormRunner instance = null;
    private static readonly object objLock = new Object();
    readonly Thread _thread;
    StatusForm _form;
    readonly IEntryBook _book;

    /// <summary>
    /// The form runs its own message loop on a dedicated thread so it does not block the caller.
    /// </summary>
    StatusFormRunner(IEntryBook book) {
      _book = book;
      _thread = new Thread(ThreadProc);
      _thread.Start();
    }

    /// <summary>
    /// Double-checked lock so only one runner and thread is ever created; the book passed on later
    /// calls is ignored.
    /// </summary>
    public static StatusFormRunner GetInstance(IEntryBook book) {
      if (instance == null) {
        lock (objLock) {
          if (instance == null) {
            instance = new StatusFormRunner(book);
          }
        }
      }
      return instance;
    }

    public void ThreadProc() {
      _form = new StatusForm(_book);
      System.Windows.Forms.Application.Run(_form);
    }

    /// <summary>
    /// _form is set on the form thread, so it can still be null if Stop is called right after
    /// creation.
    /// </summary>
    public void Stop() {
      Log.Trace("StatusFormRunner.Stop: calling ReallyClose");
      _form.ReallyClose();
    }
  }
}

/*
 * Runs a single StatusForm on its own thread with a Windows Forms message loop. The runner is
 * created lazily for the first IEntryBook passed in; later GetInstance calls return the same
 * runner and ignore their book. Stop blocks until the form has loaded and then closes it.
 */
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
    readonly ManualResetEvent _created = new ManualResetEvent(false);

    StatusFormRunner(IEntryBook book) {
      _book = book;
      // The thread starts in the constructor, so _form exists only after ThreadProc has run;
      // _created marks when the form has loaded.
      _thread = new Thread(ThreadProc);
      _thread.Start();
    }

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
      _form.Load += (s, e) => _created.Set();
      System.Windows.Forms.Application.Run(_form);
    }

    /// <summary>
    /// Waits until the form thread has made the window, so the close reaches its message loop.
    /// </summary>
    public void Stop() {
      Log.Trace("StatusFormRunner.Stop: calling ReallyClose");
      _created.WaitOne();
      _form.ReallyClose();
    }
  }
}

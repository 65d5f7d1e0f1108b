/*
 * Keeps one shared ClientAdapterToolkitApp alive by reference count. The first AddRef starts lazy
 * logging and creates it, and later calls only count. The DelRef that brings the count back to
 * zero disposes it. If creation throws, the count stays at zero, so the next AddRef tries again.
 */
using System;
using System.Runtime.InteropServices;

using MitaTia.Api.ClientAdapter;

namespace ApiProxy {
  [ComVisible(false)]
  internal static class ApiContext {
    private static MitaTia.Api.Application.ToolkitApp _toolkitApp;
    private static int _num;

    public static void AddRef() {
      if (_num == 0) {
        MitaTia.Api.Application.MessageAppEx.InitLazyLog("ApiProxy", false);
        try {
          _toolkitApp = new MitaTia.Api.ClientAdapter.ClientAdapterToolkitApp();
        }
        catch (Exception e) {
          Log.Warn("Unable to create ClientAdapterToolkitApp: {0} references.", e.Message);
          throw e;
        }
      }

      _num++;

      Log.Info("ApiContext: {0} references.", _num);
    }

    public static void DelRef() {
      // Extra DelRef calls at zero are ignored, so the count never goes negative.
      if (_num <= 0) return;
      _num--;
      Log.Info("ApiContext: {0} references.", _num);

      if (_num == 0) {
        _toolkitApp.Dispose();
      }
    }
  }

}

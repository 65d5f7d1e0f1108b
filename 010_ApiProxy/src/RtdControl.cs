/*
 * COM-visible control surface for the RTD side. It starts and stops the shared run state, sets the
 * OrderRtd update interval and force-update flag, attaches an order entry object and asks for past
 * order events. Failing calls return false and store a message that LastError returns.
 */
using System;
using System.Runtime.InteropServices;

namespace ApiProxy {

  [Guid("CCDFC760-95D6-4183-A043-C39C7743B3CF")]
  [ProgId("ApiProxy.RtdControl")]
  [ComVisible(true)]
  public class RtdControl {
    public RtdControl() {
    }

    string _lastError;
    public string LastError() {
      return _lastError ?? "";
    }

    /// <summary>
    /// The last failure overwrites earlier messages, and successful calls do not clear it.
    /// </summary>
    void Error(string fmt, params object[] args) {
      var s = string.Format(fmt, args);
      _lastError = s;
      Log.Warn("{0}", s);
    }

    public bool Start(bool onlyRequestSubmits, bool onlyRequestLiveOrPending) {
      Log.Trace("RtdControl: Start");
      // The request flags are written even when the call then fails because the run state is
      // already on.
      Rtd.MyApi.OnlyRequestSubmits = onlyRequestSubmits;
      Rtd.MyApi.OnlyRequestLiveOrPending = onlyRequestLiveOrPending;
      if (Rtd.RunState.IsStarted()) {
        Error("RtdControl.Start: Already Started");
        return false;
      }
      Rtd.RunState.SetState(true);
      return true;
    }

    public bool Stop() {
      Log.Trace("RtdControl: Stop");
      if (!Rtd.RunState.IsStarted()) {
        Error("RtdControl.Stop: Already Stopped");
        return false;
      }
      Rtd.RunState.SetState(false);
      return true;
    }

    const int _minInterval = 100;
    const int _maxInterval = 5000;
    /// <summary>
    /// The bounds are inclusive, so 100 and 5000 pass and 99 fails; a valid value takes effect on
    /// the next OrderRtd timer tick.
    /// </summary>
    public bool SetUpdateInterval(int n) {
      Log.Trace("RtdControl: SetUpdateInterval {0}", n);
      if (n < _minInterval || n > _maxInterval) {
        Error("RtdControl.SetUpdateInterval: interval must be in the range [{0},{1}]", _minInterval, _maxInterval);
        return false;
      }
      OrderRtd.UpdateInterval = n;
      return true;
    }

    public string ReturnScalar() {
      return "hi";
    }

    public object ReturnArray() {
      return new string[] { "hi", "there" };
    }

    public bool ForceUpdate() {
      Log.Trace("RtdControl: ForceUpdate");
      OrderRtd.ForceUpdate = true;
      return true;
    }

    public bool AttachOrderEntry(ApiProxy.OrderEntry orderEntry) {
      if (orderEntry == null) {
        Log.Warn("RtdControl.AttachOrderEntry orderEntry object is null, will not attach");
        return false;
      }
      Rtd.MyApi.ActiveOrderEntry = orderEntry;
      return true;
    }

    public bool APIProxyRequestPastOrderEvents(int nSecondsBack) {
      Log.Info("ApiProxy.RtdControl: RequestPastOrderEvents(" + nSecondsBack + ")");
      if (!Rtd.RunState.IsStarted()) {
        Error("RtdControl.RequestPastOrderEvents: RTD not started");
        return false;
      }

      // Only the run state is checked first; nSecondsBack is stored as given.
      Rtd.MyApi.SetRefreshRequestSeconds = nSecondsBack;

      return true;
    }
  }
}

/*
 * Thin logging front over MessageAppEx.LogSev with three severities. Trace messages are written
 * only when the ApiProxy config section's Trace value starts with "y" in any case.
 */
using System;

namespace ApiProxy {
  static class Log {
    private static readonly bool _trace;

    static Log() {
        // Read once, when the type is first used, so changing the setting has no effect until the
        // process restarts.
        _trace = new MitaTia.Api.Application.ConfigSection("ApiProxy").GetValue("Trace", "N").ToLower().StartsWith("y");
    }
    public static bool TraceEnabled { get { return _trace; } }

    public static void Trace(string fmt, params object[] args) {
      if (_trace)
        MitaTia.Api.Application.MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Trace, fmt, args);
    }
    public static void Info(string fmt, params object[] args) {
      MitaTia.Api.Application.MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Info, fmt, args);
    }
    public static void Warn(string fmt, params object[] args) {
      MitaTia.Api.Application.MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Warning, fmt, args);
    }
  }
}

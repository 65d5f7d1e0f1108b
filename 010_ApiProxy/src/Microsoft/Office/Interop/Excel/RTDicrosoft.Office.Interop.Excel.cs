/*
 * Declares, for COM interop, Excel's RTD callback interface; a server calls UpdateNotify to tell
 * Excel that new topic data is waiting.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
  [Guid("A43788C1-D91B-11D3-8F39-00C04F3651B8")]
  [ComImport]
  public interface IRTDUpdateEvent
  {
    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void UpdateNotify();
  }
}

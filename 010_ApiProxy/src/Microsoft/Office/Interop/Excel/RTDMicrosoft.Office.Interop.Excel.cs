/*
 * Declares, for COM interop, the interface an Excel real-time data server implements, bound by its
 * interface GUID and dispatch ids 10 to 15. Excel starts the server with an update callback,
 * connects and disconnects topics by id, pulls changed values through RefreshData after the
 * callback fires, polls Heartbeat, and finally calls ServerTerminate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
  [Guid("EC0E6191-DB51-11D3-8F3E-00C04F3651B8")]
  [ComImport]
  public interface IRtdServer
  {
    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    int ServerStart([In, MarshalAs(UnmanagedType.Interface)] IRTDUpdateEvent CallbackObject);

    [DispId(11)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object ConnectData([In] int TopicID, [In] ref Array Strings, [In, Out] ref bool GetNewValues);

    [DispId(12)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    Array RefreshData([In, Out] ref int TopicCount);

    [DispId(13)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void DisconnectData([In] int TopicID);

    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    int Heartbeat();

    [DispId(15)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void ServerTerminate();
  }
}

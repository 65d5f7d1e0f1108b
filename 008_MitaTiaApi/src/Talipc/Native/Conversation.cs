/*
 * Wraps one native Talipc conversation handle. The outgoing methods pass the stored handle to the
 * matching native call. The internal OnTN* methods receive native callbacks, turn their 0/1
 * integers into bools, and hand them to virtual *CB hooks that subclasses override. A static
 * dictionary shared by every instance maps native handles to their managed conversations.
 * RegisterConv must run first so the handle is set, and GetConv lets a routing subclass find the
 * target of a callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace MitaTia.Api.Talipc.Native
{
  public class Conversation
  {
    /// <summary>
    /// Returns the conversation registered for a native handle, or null when there is none. It
    /// takes the same lock as registration and disposal.
    /// </summary>
    protected Conversation GetConv(IntPtr conv)
    {
      lock (_convs)
      {
        Conversation c;
        if (_convs.TryGetValue(conv, out c))
          return c;
        return null;
      }
    }

    /// <summary>
    /// Binds this instance to a native handle and publishes it in the shared map. A later
    /// registration with the same handle replaces the earlier entry, and the result is always true.
    /// </summary>
    internal bool RegisterConv(IntPtr conv, string machine, string service, string topic)
    {
      m_service = service;
      m_topic = topic;
      m_machine = machine;
      m_conv = conv;
      lock (_convs)
      {
        _convs[conv] = this;
      }
      return true;
    }

    /// <summary>
    /// Removes this instance's handle from the shared map. The disposing flag is not read, so
    /// CloseAll and derived disposal both take this same path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      lock (_convs)
      {
        _convs.Remove(m_conv);
      }
    }

    /// <summary>
    /// Shared by all conversations and guarded by locking the dictionary itself in every read and
    /// write shown here.
    /// </summary>
    private static readonly Dictionary<IntPtr, Conversation> _convs = new Dictionary<IntPtr, Conversation>();
    /// <summary>
    /// Native handle, which stays IntPtr.Zero until RegisterConv runs, so any call made earlier
    /// passes a zero handle to the native library.
    /// </summary>
    private IntPtr m_conv;
    private string m_service;
    private string m_topic;
    private string m_machine;
    /// <summary>
    /// Copies the values before disposing so that the Remove inside Dispose never changes the
    /// dictionary while it is being enumerated, and overridden Dispose code runs outside the lock.
    /// Those removals find nothing left, and the calling thread then blocks for 250 ms.
    /// </summary>
    internal static void CloseAll()
    {
      List<Conversation> conversations = new List<Conversation>();
      lock (_convs)
      {
        conversations.AddRange(_convs.Values);
        _convs.Clear();
      }
      foreach (Conversation c in conversations)
        c.Dispose(false);
      Thread.Sleep(250);
    }

    /// <summary>
    /// Empty strings keep Machine, Service and Topic non-null until RegisterConv supplies real
    /// values.
    /// </summary>
    public Conversation()
    {
      m_service = "";
      m_topic = "";
      m_machine = "";
    }
    public string Machine { get => m_machine; }
    public string Service { get => m_service; }
    public string Topic { get => m_topic; }
    /// <summary>
    /// Each outgoing wrapper treats only a native return of exactly 1 as true; any other value,
    /// such as 0 or 2, gives false.
    /// </summary>
    public bool ExecAck(string exec, ushort status)
    {
      return Talipc.TNExecAck(m_conv, exec, status) == 1;
    }

    public bool OtherAck(string item, ushort status)
    {
      return Talipc.TNOtherAck(m_conv, item, status) == 1;
    }

    public bool Advise(bool defer, bool ackReq, string format, string item)
    {
      return Talipc.TNAdvise(m_conv, (ushort)(defer ? 1 : 0), (ushort)(ackReq ? 1 : 0), format, item) == 1;
    }

    public bool Execute(string exec)
    {
      return Talipc.TNExecute(m_conv, exec) == 1;
    }

    /// <summary>
    /// data must not be null, because its Length supplies the byte count. The second native
    /// argument is fixed at 0.
    /// </summary>
    public bool Poke(string format, byte[] data, string item)
    {
      return Talipc.TNPoke(m_conv, 0, format, (uint)data.Length, data, item) == 1;
    }

    /// <summary>
    /// usePaged becomes 1 or 0 in the last native argument, the same encoding Request2 uses.
    /// </summary>
    public bool Request(string format, string item, bool usePaged = false)
    {
      return Talipc.TNRequest2(m_conv, format, item, usePaged ? (ushort)1 : (ushort)0) == 1;
    }

    public bool Terminate()
    {
      return Talipc.TNTerminate(m_conv) == 1;
    }

    public bool TerminateEx(ushort reason)
    {
      return Talipc.TNTerminateEx(m_conv, reason) == 1;
    }

    public bool Request2(string format, string item, bool paged)
    {
      return Talipc.TNRequest2(m_conv, format, item, (ushort)(paged ? 1 : 0)) == 1;
    }

    public bool Unadvise(string format, string item)
    {
      return Talipc.TNUnadvise(m_conv, format, item) == 1;
    }

    /// <summary>
    /// The native call receives a fixed 1 as its third argument and the page flag as 0 or 1. data
    /// must not be null.
    /// </summary>
    public bool Data(bool response, bool notLastPage, string format, byte[] data, string item)
    {
      return Talipc.TNData(m_conv, (ushort)(response ? 1 : 0), 1, (ushort)(notLastPage ? 1 : 0), format, (uint)data.Length, data, item) == 1;
    }

    public bool AdviseRequest(bool defer, bool ackReq, string format, string item)
    {
      return Talipc.TNAdviseRequest(m_conv, (ushort)(defer ? 1 : 0), (ushort)(ackReq ? 1 : 0), format, item) == 1;
    }

    /// <summary>
    /// Each *CB hook returns false unless overridden, and its OnTN* caller reports that false to
    /// the native library as 0.
    /// </summary>
    public virtual bool InitAckCB(string service, string topic, bool result, bool final)
    {
      return false;
    }

    public virtual bool ExecAckCB(string exec, ushort status)
    {
      return false;
    }

    public virtual bool OtherAckCB(string item, ushort status)
    {
      return false;
    }

    public virtual bool AdviseCB(bool defer, bool ackReq, string format, string item)
    {
      return false;
    }

    public virtual bool ExecuteCB(string exec)
    {
      return false;
    }

    public virtual bool PokeCB(string format, byte[] data, string item)
    {
      return false;
    }

    public virtual bool RequestCB(string format, string item)
    {
      return false;
    }

    public virtual bool TerminateCB()
    {
      return false;
    }

    public virtual bool UnadviseCB(string format, string item)
    {
      return false;
    }

    public virtual bool DataCB(bool response, bool ackReq, string format, byte[] data, string item, bool notLastPage)
    {
      return false;
    }

    public virtual bool AdviseRequestCB(bool defer, bool ackReq, string format, string item)
    {
      return false;
    }

    public virtual bool Request2CB(string format, string item, bool paged)
    {
      return false;
    }

    /// <summary>
    /// MessageRoutingConversation overrides both initiate callbacks; on a type that does not
    /// override them, they throw.
    /// </summary>
    internal virtual int OnTNInitiate(IntPtr ctx, ref IntPtr tnccConv, string szMachine, string szService, string szTopic, IntPtr ptndProcs)
    {
      throw new NotImplementedException("Should not receive Initiate on client conversation");
    }

    internal virtual int OnTNInitiateEx2(IntPtr OnTNcCont, ref IntPtr ptnccConv, IntPtr pInitData)
    {
      throw new NotImplementedException("Should not receive InitiateEx2 on client conversation");
    }

    /// <summary>
    /// Native flags count as true only when they are exactly 1. For example, bResult 1 and bFinal 0
    /// reach InitAckCB as true and false.
    /// </summary>
    internal virtual int OnTNInitAck(IntPtr conv, string szService, string szTopic, int bResult, int bFinal)
    {
      if (!InitAckCB(szService, szTopic, bResult == 1, bFinal == 1))
        return 0;
      return 1;
    }

    internal virtual int OnTNExecAck(IntPtr conv, string szExec, ushort wStatus)
    {
      if (!ExecAckCB(szExec, wStatus))
        return 0;
      return 1;
    }

    internal virtual int OnTNOtherAck(IntPtr conv, string szItem, ushort wStatus)
    {
      if (!OtherAckCB(szItem, wStatus))
        return 0;
      return 1;
    }

    internal virtual int OnTNAdvise(IntPtr conv, int bDeferUpd, int bAckReq, string szFormat, string szItem)
    {
      if (!AdviseCB(bDeferUpd == 1, bAckReq == 1, szFormat, szItem))
        return 0;
      return 1;
    }

    internal virtual int OnTNExecute(IntPtr conv, string szExecute)
    {
      if (!ExecuteCB(szExecute))
        return 0;
      return 1;
    }

    /// <summary>
    /// Copies dwLen bytes from the native buffer into a new managed array before invoking PokeCB,
    /// so the hook never touches native memory. A dwLen of 0 gives an empty array, and bRelease is
    /// not read.
    /// </summary>
    internal virtual int OnTNPoke(IntPtr conv, int bRelease, string szFormat, uint dwLen, IntPtr data, string szItem)
    {
      byte[] dataBytes = new byte[dwLen];
      Marshal.Copy(data, dataBytes, 0, (int)dwLen);
      if (!PokeCB(szFormat, dataBytes, szItem))
        return 0;
      return 1;
    }

    internal virtual int OnTNRequest(IntPtr conv, string szFormat, string szItem)
    {
      if (!RequestCB(szFormat, szItem))
        return 0;
      return 1;
    }

    internal virtual int OnTNTerminate(IntPtr conv)
    {
      if (!TerminateCB())
        return 0;
      return 1;
    }

    /// <summary>
    /// wTermCause is dropped, so both terminate callbacks reach the same TerminateCB hook.
    /// </summary>
    internal virtual int OnTNTerminateEx(IntPtr conv, ushort wTermCause)
    {
      if (!TerminateCB())
        return 0;
      return 1;
    }

    internal virtual int OnTNUnadvise(IntPtr conv, string szFormat, string szItem)
    {
      if (!UnadviseCB(szFormat, szItem))
        return 0;
      return 1;
    }

    /// <summary>
    /// Uses the same copy step as OnTNPoke; bRelease is not read, and the page flag is turned into
    /// a bool before DataCB runs.
    /// </summary>
    internal virtual int OnTNData(IntPtr conv, int bResponse, int bRelease, int bNotLastPage, string szFormat, uint dwLen, IntPtr data, string szItem)
    {
      byte[] dataBytes = new byte[dwLen];
      Marshal.Copy(data, dataBytes, 0, (int)dwLen);
      if (!DataCB(bResponse == 1, bNotLastPage == 1, szFormat, dataBytes, szItem, bNotLastPage == 1))
        return 0;
      return 1;
    }

    internal virtual int OnTNAdviseRequest(IntPtr conv, int bDeferUpd, int bAckReq, string szFormat, string szItem)
    {
      if (!AdviseRequestCB(bDeferUpd == 1, bAckReq == 1, szFormat, szItem))
        return 0;
      return 1;
    }

    internal virtual int OnTNRequest2(IntPtr conv, string szFormat, string szItem, int bPagedRequest)
    {
      if (!Request2CB(szFormat, szItem, bPagedRequest == 1))
        return 0;
      return 1;
    }

    /// <summary>
    /// No hook exists for discard, and this base version always reports 0.
    /// </summary>
    internal virtual int OnTNDiscard(IntPtr conv, string szFormat, string szItem, byte[] data, uint dwDataLen, long dwFilledBytes, long dwAvailableBytes, int bUncompressed)
    {
      return 0;
    }
  }
}

/*
 * Exposes the TN functions of a native IPC library to managed code in both 32-bit and 64-bit
 * processes. Every public wrapper checks IntPtr.Size on each call and forwards to the talipc32.dll
 * binding when pointers are 4 bytes, otherwise to the talipc64.dll binding, then casts the native
 * Int32 result to ushort. Callbacks run the other way: GetProcs packs a Conversation's handler
 * methods into a TNDDEPROCS74 table and keeps it in a shared static list. The initiate and
 * default-procs wrappers pass that table to native code as function pointers. Both bindings share
 * the struct types declared in TALIPC32, whose pointer-sized fields follow the process bitness.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace MitaTia.Api.Talipc.Native
{
	public static partial class Talipc
	{

	#region Client Interface

		/// <summary>
		/// The context handle comes back through the out parameter. bDirectCallback is widened from
		/// ushort to Int32 for the native call. As in every wrapper here, the explicit cast keeps
		/// only the low 16 bits of the Int32 result, so 0x00010001 would come back as 1.
		/// </summary>
		public static ushort TNInit(out IntPtr tncContext, ushort bDirectCallback)
		{
			// DllImport resolves an extern on its first call, so a process loads only the library
			// whose branch it takes. A 4-byte IntPtr means a 32-bit process.
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNInit(out tncContext, bDirectCallback);
			return (ushort)TALIPC64.TNInit(out tncContext, bDirectCallback);
		}

		/// <summary>
		/// Only a TNDDEPROCS74, which outside code gets from GetProcs, passes the as-cast. Null or
		/// any other IProcs implementation throws ArgumentException before native code is reached.
		/// The table is marshaled as a pointer to its sequential layout, with each delegate field
		/// turned into a function pointer.
		/// </summary>
		public static ushort TNSetDefDDEProcs(IntPtr tncCont, IProcs ptndProcs)
		{
		    var procs = ptndProcs as TALIPC32.TNDDEPROCS74;
		    if (procs == null)
		    {
			    throw new ArgumentException();
		    }

			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNSetDefDDEProcs(tncCont, procs);
			return (ushort)TALIPC64.TNSetDefDDEProcs(tncCont, procs);
		}

		/// <summary>
		/// This has the same cast rule as TNSetDefDDEProcs. tnccConv is passed by reference, so the
		/// native side can write a conversation handle back into the caller's variable. The strings
		/// use the default DllImport marshaling, which is ANSI.
		/// </summary>
		public static ushort TNInitiate(IntPtr tnCont, ref IntPtr tnccConv, string szMachine, string szService, string szTopic, IProcs ptndProcs)
		{
		    var procs = ptndProcs as TALIPC32.TNDDEPROCS74;
		    if (procs == null)
		    {
			    throw new ArgumentException();
		    }

			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNInitiate(tnCont, ref tnccConv, szMachine, szService, szTopic, procs);
			return (ushort)TALIPC64.TNInitiate(tnCont, ref tnccConv, szMachine, szService, szTopic, procs);
		}
		/// <summary>
		/// Unlike the other initiate wrappers, this one lets ptndProcs be null or a
		/// non-TNDDEPROCS74 value; in that case the native struct gets a null procs pointer. The
		/// strings and the procs pointer travel inside one TNINITIATEEX2_DATA_72 block rather than
		/// as separate arguments.
		/// </summary>
		public static ushort TNInitiateEx2(IntPtr tnCont, ref IntPtr tnccConv, string szMachine, string szService, string szTopic, IProcs ptndProcs, string szPermBlocks)
		{
			// A null szPermBlocks is rejected here; the other string arguments are copied into the
			// struct as given, null included.
			if (szPermBlocks == null) throw new ArgumentException("no permBlocks specified");

			var initData = new TALIPC32.TNINITIATEEX2_DATA_72();
			// The native side receives the marshaled size of the struct, not a managed size. Per
			// the field layout, that is 48 bytes in a 32-bit process and 96 in a 64-bit one.
			initData.dwSize = (uint)Marshal.SizeOf(initData.GetType());
			initData.szMachine = szMachine;
			initData.szService = szService;
			initData.szTopic = szTopic;
			var procs = ptndProcs as TALIPC32.TNDDEPROCS74;
			// The callback table must be an unmanaged copy because the struct field is a raw
			// IntPtr. The copy holds one uint and thirteen function pointers, so freeing this
			// single block later releases everything allocated here.
			initData.ptndProcs = procs == null ? IntPtr.Zero : Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TALIPC32.TNDDEPROCS74)));
			// fDeleteOld is false because the block was just allocated and holds nothing to
			// release.
			if (procs != null) Marshal.StructureToPtr(procs, initData.ptndProcs, false);
			initData.szRemoteMachine = null;
			initData.szRemoteUser = null;
			initData.szMimedorDomain = null;
			initData.szRemoteAppName = null;
			// CookieFormat is set to a fixed value, and szYCookieDef carries the caller's
			// szPermBlocks string.
			initData.CookieFormat = 2;
			initData.szYCookieDef = szPermBlocks;
			initData.Unused = 0;

			try
			{
				// The check here is inverted relative to the other wrappers, but it makes the same
				// choice: a non-4-byte pointer size goes to talipc64.dll.
				if (IntPtr.Size != 4) return (ushort)TALIPC64.TNInitiateEx2(tnCont, ref tnccConv, initData);
				return (ushort)TALIPC32.TNInitiateEx2(tnCont, ref tnccConv, initData);
			}
			finally
			{
				// The finally block frees the unmanaged copy whether the native call returns or
				// throws. It does not free the managed TNDDEPROCS74, whose delegates stay
				// referenced through _procs when the table came from GetProcs.
				if (initData.ptndProcs != IntPtr.Zero) Marshal.FreeHGlobal(initData.ptndProcs);
			}
		}
		/// <summary>
		/// This wrapper requires a TNDDEPROCS74 in the same way as TNInitiate. pCookie is marshaled
		/// as a pointer to its first byte, and dwCookieLength is passed as given without being
		/// compared with the array length.
		/// </summary>
		public static ushort TNInitiateEx(IntPtr tncCont, ref IntPtr ptnccConv, string szMachine, string szService, string szTopic, string szRemoteMachine, string szMimedorUser, string szMimedorDomain, string szRemoteAppName, byte[] pCookie, uint dwCookieLength, IProcs ptndProcs)
		{
		    var procs = ptndProcs as TALIPC32.TNDDEPROCS74;
		    if (procs == null)
		    {
			    throw new ArgumentException();
		    }

			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNInitiateEx(tncCont, ref ptnccConv, szMachine, szService, szTopic, szRemoteMachine, szMimedorUser, szMimedorDomain, szRemoteAppName, pCookie, dwCookieLength, procs);
			return (ushort)TALIPC64.TNInitiateEx(tncCont, ref ptnccConv, szMachine, szService, szTopic, szRemoteMachine, szMimedorUser, szMimedorDomain, szRemoteAppName, pCookie, dwCookieLength, procs);
		}

		/// <summary>
		/// bResult and bFinal are widened from ushort to Int32 to match the native signature.
		/// szService and szTopic go out as ANSI strings.
		/// </summary>
		public static ushort TNInitAck(IntPtr tnccConv, string szService, string szTopic, ushort bResult, ushort bFinal)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNInitAck(tnccConv, szService, szTopic, bResult, bFinal);
			return (ushort)TALIPC64.TNInitAck(tnccConv, szService, szTopic, bResult, bFinal);
		}

		/// <summary>
		/// wStatus stays a ushort on both sides, so it passes unchanged.
		/// </summary>
		public static ushort TNExecAck(IntPtr tnccConv, string szExec, ushort wStatus)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNExecAck(tnccConv, szExec, wStatus);
			return (ushort)TALIPC64.TNExecAck(tnccConv, szExec, wStatus);
		}

		public static ushort TNOtherAck(IntPtr tnccConv, string szItem, ushort wStatus)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNOtherAck(tnccConv, szItem, wStatus);
			return (ushort)TALIPC64.TNOtherAck(tnccConv, szItem, wStatus);
		}

		/// <summary>
		/// bDeferUpd and bAckReq are widened to Int32; the format and item names go out as ANSI
		/// strings.
		/// </summary>
		public static ushort TNAdvise(IntPtr tnccConv, ushort bDeferUpd, ushort bAckReq, string szFormat, string szItem)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNAdvise(tnccConv, bDeferUpd, bAckReq, szFormat, szItem);
			return (ushort)TALIPC64.TNAdvise(tnccConv, bDeferUpd, bAckReq, szFormat, szItem);
		}

		public static ushort TNExecute(IntPtr tnccConv, string szExecute)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNExecute(tnccConv, szExecute);
			return (ushort)TALIPC64.TNExecute(tnccConv, szExecute);
		}

		/// <summary>
		/// bData is marshaled as a pointer to its first element. dwLen is forwarded as given and is
		/// not checked against bData.Length here.
		/// </summary>
		public static ushort TNPoke(IntPtr tnccConv, ushort bRelease, string szFormat, uint dwLen, byte[] bData, string szItem)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNPoke(tnccConv, bRelease, szFormat, dwLen, bData, szItem);
			return (ushort)TALIPC64.TNPoke(tnccConv, bRelease, szFormat, dwLen, bData, szItem);
		}

		public static ushort TNRequest(IntPtr tnccConv, string szFormat, string szItem)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNRequest(tnccConv, szFormat, szItem);
			return (ushort)TALIPC64.TNRequest(tnccConv, szFormat, szItem);
		}

		public static ushort TNTerminate(IntPtr tnccConv)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNTerminate(tnccConv);
			return (ushort)TALIPC64.TNTerminate(tnccConv);
		}

		/// <summary>
		/// This wrapper differs from TNTerminate only by passing wTermCause, a ushort in both the
		/// managed and the native signature.
		/// </summary>
		public static ushort TNTerminateEx(IntPtr tnccConv, ushort wTermCause)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNTerminateEx(tnccConv, wTermCause);
			return (ushort)TALIPC64.TNTerminateEx(tnccConv, wTermCause);
		}

		public static ushort TNUnadvise(IntPtr tnccConv, string szFormat, string szItem)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNUnadvise(tnccConv, szFormat, szItem);
			return (ushort)TALIPC64.TNUnadvise(tnccConv, szFormat, szItem);
		}

		/// <summary>
		/// bResponse, bRelease and bNotLastPage are each widened to Int32. As with TNPoke, dwLen is
		/// sent alongside bData without being compared with the array length.
		/// </summary>
		public static ushort TNData(IntPtr tnccConv, ushort bResponse, ushort bRelease, ushort bNotLastPage, string szFormat, uint dwLen, byte[] bData, string szItem)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNData(tnccConv, bResponse, bRelease, bNotLastPage, szFormat, dwLen, bData, szItem);
			return (ushort)TALIPC64.TNData(tnccConv, bResponse, bRelease, bNotLastPage, szFormat, dwLen, bData, szItem);
		}

		/// <summary>
		/// This takes the same argument shapes as TNAdvise but calls a different native export.
		/// </summary>
		public static ushort TNAdviseRequest(IntPtr tnccConv, ushort bDeferUpd, ushort bAckReq, string szFormat, string szItem)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNAdviseRequest(tnccConv, bDeferUpd, bAckReq, szFormat, szItem);
			return (ushort)TALIPC64.TNAdviseRequest(tnccConv, bDeferUpd, bAckReq, szFormat, szItem);
		}

		/// <summary>
		/// bPagedRequest is widened to Int32; the other arguments match TNRequest.
		/// </summary>
		public static ushort TNRequest2(IntPtr tnccConv, string szFormat, string szItem, ushort bPagedRequest)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNRequest2(tnccConv, szFormat, szItem, bPagedRequest);
			return (ushort)TALIPC64.TNRequest2(tnccConv, szFormat, szItem, bPagedRequest);
		}


		/// <summary>
		/// The long byte counts map directly onto the native Int64 parameters. bUncompressed is
		/// widened to Int32.
		/// </summary>
		public static ushort TNDiscard(
			IntPtr tnccConv,
			string szFormat,
			string szItem,
			byte[] data,
			uint dwDataLen,
			long dwFilledBytes,
			long dwAvailableBytes,
			ushort bUncompressed)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNDiscard(tnccConv, szFormat, szItem, data, dwDataLen, dwFilledBytes, dwAvailableBytes, bUncompressed);
			return (ushort)TALIPC64.TNDiscard(tnccConv, szFormat, szItem, data, dwDataLen, dwFilledBytes, dwAvailableBytes, bUncompressed);
		}

		/// <summary>
		/// The managed ref is forwarded as the extern's out parameter, so the caller's variable
		/// receives whatever length the native side writes.
		/// </summary>
		public static ushort TNGetCookieLen(IntPtr tnccConv, ref uint pdwLen)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNGetCookieLen(tnccConv, out pdwLen);
			return (ushort)TALIPC64.TNGetCookieLen(tnccConv, out pdwLen);
		}

		/// <summary>
		/// pCookie is marshaled as a pointer to its first byte. len is passed through without being
		/// checked against pCookie.Length.
		/// </summary>
		public static ushort TNCopyCookie(IntPtr tnccConv, byte[] pCookie, uint len)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNCopyCookie(tnccConv, pCookie, len);
			return (ushort)TALIPC64.TNCopyCookie(tnccConv, pCookie, len);
		}

		/// <summary>
		/// wDesirability is a ushort in both signatures and is not widened.
		/// </summary>
		public static ushort TNRegisterService(IntPtr tncCont, string szService, string szTopic, ushort wDesirability)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNRegisterService(tncCont, szService, szTopic, wDesirability);
			return (ushort)TALIPC64.TNRegisterService(tncCont, szService, szTopic, wDesirability);
		}

		public static ushort TNDeregisterService(IntPtr tncCont, string szService, string szTopic)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNDeregisterService(tncCont, szService, szTopic);
			return (ushort)TALIPC64.TNDeregisterService(tncCont, szService, szTopic);
		}

		public static ushort TNClose(IntPtr tncContext)
		{
			if (IntPtr.Size == 4) return (ushort)TALIPC32.TNClose(tncContext);
			return (ushort)TALIPC64.TNClose(tncContext);
		}
	#endregion Client Interface

		/// <summary>
		/// TALIPC32 is a private nested class, so outside code cannot name TNDDEPROCS74. This
		/// method is how that code obtains an IProcs that passes the casts in TNSetDefDDEProcs,
		/// TNInitiate and TNInitiateEx. Each call builds a fresh table bound to conv's handlers.
		/// </summary>
		public static IProcs GetProcs(Conversation conv)
		{
			var procs = new TALIPC32.TNDDEPROCS74(conv);
		    // Adding the table to the static list keeps its delegates reachable by the garbage
		    // collector while native code may still hold function pointers to them. The lock
		    // serializes concurrent adds, because List is not synchronized.
		    lock (_procs) _procs.Add(procs);
			return procs;
		}
		#region private data and methods
		/// <summary>
		/// This list is shared by all callers and threads and is guarded by locking on the list
		/// itself.
		/// </summary>
		static List<IProcs> _procs = new List<IProcs>();

		/// <summary>
		/// This class holds the 32-bit bindings and the struct and delegate types that both
		/// bindings use. String parameters without MarshalAs use the DllImport default, which is
		/// ANSI.
		/// </summary>
		static class TALIPC32
		{
			[DllImport("talipc32.dll", EntryPoint = "TNInitiate")]
			public static extern Int32 TNInitiate(IntPtr tnCont, ref IntPtr tnccConv, string szMachine, string szService, string szTopic, TNDDEPROCS74 ptndProcs);

			[DllImport("talipc32.dll", EntryPoint = "TNInitiateEx")]
			public static extern Int32 TNInitiateEx(IntPtr tncCont, ref IntPtr ptnccConv, string szMachine, string szService, string szTopic, string szRemoteMachine, string szMimedorUser, string szMimedorDomain, string szRemoteAppName, byte[] pCookie, uint dwCookieLength, TNDDEPROCS74 ptndProcs);

			/// <summary>
			/// The native side reads this struct by position, so field order and types must match
			/// its layout. Strings are marshaled as ANSI pointers. The class is passed to
			/// TNInitiateEx2 as a pointer to the marshaled copy.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public class TNINITIATEEX2_DATA_72
			{
			    [MarshalAs(UnmanagedType.U4)] public uint dwSize;
			    [MarshalAs(UnmanagedType.LPStr)] public string szMachine;
			    [MarshalAs(UnmanagedType.LPStr)] public string szService;
			    [MarshalAs(UnmanagedType.LPStr)] public string szTopic;
			    public IntPtr ptndProcs;
			    [MarshalAs(UnmanagedType.LPStr)] public string szRemoteMachine;
			    [MarshalAs(UnmanagedType.LPStr)] public string szRemoteUser;
			    [MarshalAs(UnmanagedType.LPStr)] public string szMimedorDomain;
			    [MarshalAs(UnmanagedType.LPStr)] public string szRemoteAppName;
			    /// <summary>
			    /// These Int32 fields are marshaled as 4-byte unsigned values. In a 64-bit process,
			    /// padding follows them before the next pointer field.
			    /// </summary>
			    [MarshalAs(UnmanagedType.U4)] public Int32 CookieFormat;
			    [MarshalAs(UnmanagedType.LPStr)] public string szYCookieDef;
			    [MarshalAs(UnmanagedType.U4)] public Int32 Unused;
			} ;

			[DllImport("talipc32.dll", EntryPoint = "TNInitiateEx2")]
			public static extern Int32 TNInitiateEx2(IntPtr tncCont, ref IntPtr ptnccConv, TNINITIATEEX2_DATA_72 pInitData);

			[DllImport("talipc32.dll", EntryPoint = "TNInitAck")]
			public static extern Int32 TNInitAck(IntPtr tnccConv, string szService, string szTopic, Int32 bResult, Int32 bFinal);

			[DllImport("talipc32.dll", EntryPoint = "TNExecAck")]
			public static extern Int32 TNExecAck(IntPtr tnccConv, string szExec, ushort wStatus);

			[DllImport("talipc32.dll", EntryPoint = "TNOtherAck")]
			public static extern Int32 TNOtherAck(IntPtr tnccConv, string szItem, ushort wStatus);

			[DllImport("talipc32.dll", EntryPoint = "TNAdvise")]
			public static extern Int32 TNAdvise(IntPtr tnccConv, Int32 bDeferUpd, Int32 bAckReq, string szFormat, string szItem);

			[DllImport("talipc32.dll", EntryPoint = "TNExecute")]
			public static extern Int32 TNExecute(IntPtr tnccConv, string szExecute);

			[DllImport("talipc32.dll", EntryPoint = "TNPoke")]
			public static extern Int32 TNPoke(IntPtr tnccConv, Int32 bRelease, string szFormat, uint dwLen, byte[] bData, string szItem);

			[DllImport("talipc32.dll", EntryPoint = "TNRequest")]
			public static extern Int32 TNRequest(IntPtr tnccConv, string szFormat, string szItem);

			[DllImport("talipc32.dll", EntryPoint = "TNTerminate")]
			public static extern Int32 TNTerminate(IntPtr tnccConv);

			[DllImport("talipc32.dll", EntryPoint = "TNTerminateEx")]
			public static extern Int32 TNTerminateEx(IntPtr tnccConv, ushort wTermCause);

			[DllImport("talipc32.dll", EntryPoint = "TNUnadvise")]
			public static extern Int32 TNUnadvise(IntPtr tnccConv, string szFormat, string szItem);

			[DllImport("talipc32.dll", EntryPoint = "TNData")]
			public static extern Int32 TNData(IntPtr tnccConv, Int32 bResponse, Int32 bRelease, Int32 bNotLastPage, string szFormat, uint dwLen, byte[] bData, string szItem);

			[DllImport("talipc32.dll", EntryPoint = "TNAdviseRequest")]
			public static extern Int32 TNAdviseRequest(IntPtr tnccConv, Int32 bDeferUpd, Int32 bAckReq, string szFormat, string szItem);

			[DllImport("talipc32.dll", EntryPoint = "TNRequest2")]
			public static extern Int32 TNRequest2(IntPtr tnccConv, string szFormat, string szItem, Int32 bPagedRequest);

			[DllImport("talipc32.dll", EntryPoint = "TNDiscard")]
			public static extern Int32 TNDiscard(
				IntPtr tnccConv,
				string szFormat,
				string szItem,
				byte[] data,
				uint dwDataLen,
				Int64 dwFilledBytes,
				Int64 dwAvailableBytes,
				Int32 bUncompressed);

			[DllImport("talipc32.dll", EntryPoint = "TNGetCookieLen")]
			public static extern Int32 TNGetCookieLen(IntPtr tnccConv, out uint pdwLen);

			[DllImport("talipc32.dll", EntryPoint = "TNCopyCookie")]
			public static extern Int32 TNCopyCookie(IntPtr tnccConv, byte[] pCookie, uint len);

			[DllImport("talipc32.dll", EntryPoint = "TNRegisterService")]
			public static extern Int32 TNRegisterService(IntPtr tncCont, string szService, string szTopic, ushort wDesirability);

			[DllImport("talipc32.dll", EntryPoint = "TNDeregisterService")]
			public static extern Int32 TNDeregisterService(IntPtr tncCont, string szService, string szTopic);

			[DllImport("talipc32.dll", EntryPoint = "TNClose")]
			public static extern Int32 TNClose(IntPtr tncContext);

			[DllImport("talipc32.dll", EntryPoint = "TNInit")]
			public static extern Int32 TNInit(out IntPtr tncContext, Int32 bDirectCallback);

			[DllImport("talipc32.dll", EntryPoint = "TNSetDefDDEProcs")]
			public static extern Int32 TNSetDefDDEProcs(IntPtr tncCont, TNDDEPROCS74 tndpProc);

			/// <summary>
			/// These are the managed signatures behind the function pointers in TNDDEPROCS74. In
			/// DTNData and DTNPoke the payload arrives as a raw IntPtr rather than a byte array, so
			/// a handler reads dwLen bytes from it itself.
			/// </summary>
			public delegate Int32 DTNAdvise(IntPtr tnccConv, Int32 bDeferUpd, Int32 bAckReq, string szFormat, string szItem);
			public delegate Int32 DTNAdviseRequest(IntPtr tnccConv, Int32 bDeferUpd, Int32 bAckReq, string szFormat, string szItem);
			public delegate Int32 DTNData(IntPtr tnccConv, Int32 bResponse, Int32 bRelease, Int32 bNotLastPage, string szFormat, uint dwLen, IntPtr data, string szItem);
			public delegate Int32 DTNDiscard(IntPtr tnccConv, string szFormat, string szItem, byte[] data, uint dwDataLen, Int64 dwFilledBytes, Int64 dwAvailableBytes, Int32 bUncompressed);
			public delegate Int32 DTNExecAck(IntPtr tnccConv, string szExec, ushort wStatus);
			public delegate Int32 DTNExecute(IntPtr tnccConv, string szExecute);
			public delegate Int32 DTNInitAck(IntPtr tnccConv, string szService, string szTopic, Int32 bResult, Int32 bFinal);
			public delegate Int32 DTNInitiate(IntPtr tnCont, ref IntPtr tnccConv, string szMachine, string szService, string szTopic, IntPtr ptndProcs);
			public delegate Int32 DTNInitiateEx(IntPtr tncCont, ref IntPtr ptnccConv, string szMachine, string szService, string szTopic, string szRemoteMachine, string szMimedorUser, string szMimedorDomain, string szRemoteAppName, byte[] pCookie, uint dwCookieLength, IntPtr ptndProcs);
			public delegate Int32 DTNInitiateEx2(IntPtr tncCont, ref IntPtr ptnccConv, IntPtr pInitData);
			public delegate Int32 DTNOtherAck(IntPtr tnccConv, string szItem, ushort wStatus);
			public delegate Int32 DTNPoke(IntPtr tnccConv, Int32 bRelease, string szFormat, uint dwLen, IntPtr data, string szItem);
			public delegate Int32 DTNRequest(IntPtr tnccConv, string szFormat, string szItem);
			public delegate Int32 DTNRequest2(IntPtr tnccConv, string szFormat, string szItem, Int32 bPagedRequest);
			public delegate Int32 DTNTerminate(IntPtr tnccConv);
			public delegate Int32 DTNTerminateEx(IntPtr tnccConv, ushort wTermCause);
			public delegate Int32 DTNUnadvise(IntPtr tnccConv, string szFormat, string szItem);

			/// <summary>
			/// This class is a sequential callback table. Native code reads a size followed by
			/// thirteen function pointers in exactly this field order, so reordering, inserting or
			/// removing a field shifts every later slot.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public class TNDDEPROCS74 : IProcs
			{
				/// <summary>
				/// This field is written once by the constructor and sent so the native side can
				/// see how large the table is.
				/// </summary>
				[MarshalAs(UnmanagedType.U4)] private uint dwSize;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNInitiate PTNInitiate;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNInitAck PTNInitAck;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNExecAck PTNExecAck;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNOtherAck PTNOtherAck;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNAdvise PTNAdvise;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNExecute PTNExecute;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNPoke PTNPoke;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNRequest PTNRequest;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNTerminate PTNTerminate;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNUnadvise PTNUnadvise;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNData PTNData;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNAdviseRequest PTNAdviseRequest;
				[MarshalAs(UnmanagedType.FunctionPtr)] private DTNRequest2 PTNRequest2;

				public TNDDEPROCS74(Conversation conv)
				{
					// The first IntPtr.Size covers the uint field plus the padding that aligns the
					// first pointer; the second term covers the thirteen function pointers. A
					// 32-bit process sends 4 + 52 = 56, and a 64-bit process sends 8 + 104 = 112.
					dwSize = (uint)(IntPtr.Size + IntPtr.Size * 13);
					// Each slot is bound to the matching handler on this Conversation instance.
					// Native callbacks through this table therefore run against that one
					// conversation.
					PTNInitiate = conv.OnTNInitiate;
					PTNInitAck = conv.OnTNInitAck;
					PTNExecAck = conv.OnTNExecAck;
					PTNOtherAck = conv.OnTNOtherAck;
					PTNAdvise = conv.OnTNAdvise;
					PTNExecute = conv.OnTNExecute;
					PTNPoke = conv.OnTNPoke;
					PTNRequest = conv.OnTNRequest;
					PTNTerminate = conv.OnTNTerminate;
					PTNUnadvise = conv.OnTNUnadvise;
					PTNData = conv.OnTNData;
					PTNAdviseRequest = conv.OnTNAdviseRequest;
					PTNRequest2 = conv.OnTNRequest2;
				}
			}
		}

		/// <summary>
		/// This class holds the 64-bit bindings. Its signatures match TALIPC32's, and it reuses
		/// TALIPC32's struct types, so one managed layout serves both libraries and only pointer
		/// widths differ.
		/// </summary>
		static class TALIPC64
		{

			/// <summary>
			/// This extern takes TALIPC32.TNDDEPROCS74, the same callback table type as the 32-bit
			/// binding, marshaled with 8-byte function pointers and the 112-byte dwSize computed in
			/// its constructor.
			/// </summary>
			[DllImport("talipc64.dll", EntryPoint = "TNInitiate")]
			public static extern Int32 TNInitiate(IntPtr tnCont, ref IntPtr tnccConv, string szMachine, string szService, string szTopic, TALIPC32.TNDDEPROCS74 ptndProcs);
			[DllImport("talipc64.dll", EntryPoint = "TNInitiateEx")]
			public static extern Int32 TNInitiateEx(IntPtr tncCont, ref IntPtr ptnccConv, string szMachine, string szService, string szTopic, string szRemoteMachine, string szMimedorUser, string szMimedorDomain, string szRemoteAppName, byte[] pCookie, uint dwCookieLength, TALIPC32.TNDDEPROCS74 ptndProcs);
			[DllImport("talipc64.dll", EntryPoint = "TNInitiateEx2")]
			public static extern Int32 TNInitiateEx2(IntPtr tncCont, ref IntPtr ptnccConv, TALIPC32.TNINITIATEEX2_DATA_72 pInitData);
			[DllImport("talipc64.dll", EntryPoint = "TNInitAck")]
			public static extern Int32 TNInitAck(IntPtr tnccConv, string szService, string szTopic, Int32 bResult, Int32 bFinal);
			[DllImport("talipc64.dll", EntryPoint = "TNExecAck")]
			public static extern Int32 TNExecAck(IntPtr tnccConv, string szExec, ushort wStatus);
			[DllImport("talipc64.dll", EntryPoint = "TNOtherAck")]
			public static extern Int32 TNOtherAck(IntPtr tnccConv, string szItem, ushort wStatus);
			[DllImport("talipc64.dll", EntryPoint = "TNAdvise")]
			public static extern Int32 TNAdvise(IntPtr tnccConv, Int32 bDeferUpd, Int32 bAckReq, string szFormat, string szItem);
			[DllImport("talipc64.dll", EntryPoint = "TNExecute")]
			public static extern Int32 TNExecute(IntPtr tnccConv, string szExecute);
			[DllImport("talipc64.dll", EntryPoint = "TNPoke")]
			public static extern Int32 TNPoke(IntPtr tnccConv, Int32 bRelease, string szFormat, uint dwLen, byte[] bData, string szItem);
			[DllImport("talipc64.dll", EntryPoint = "TNRequest")]
			public static extern Int32 TNRequest(IntPtr tnccConv, string szFormat, string szItem);
			[DllImport("talipc64.dll", EntryPoint = "TNTerminate")]
			public static extern Int32 TNTerminate(IntPtr tnccConv);
			[DllImport("talipc64.dll", EntryPoint = "TNTerminateEx")]
			public static extern Int32 TNTerminateEx(IntPtr tnccConv, ushort wTermCause);
			[DllImport("talipc64.dll", EntryPoint = "TNUnadvise")]
			public static extern Int32 TNUnadvise(IntPtr tnccConv, string szFormat, string szItem);
			[DllImport("talipc64.dll", EntryPoint = "TNData")]
			public static extern Int32 TNData(IntPtr tnccConv, Int32 bResponse, Int32 bRelease, Int32 bNotLastPage, string szFormat, uint dwLen, byte[] bData, string szItem);
			[DllImport("talipc64.dll", EntryPoint = "TNAdviseRequest")]
			public static extern Int32 TNAdviseRequest(IntPtr tnccConv, Int32 bDeferUpd, Int32 bAckReq, string szFormat, string szItem);
			[DllImport("talipc64.dll", EntryPoint = "TNRequest2")]
			public static extern Int32 TNRequest2(IntPtr tnccConv, string szFormat, string szItem, Int32 bPagedRequest);
			[DllImport("talipc64.dll", EntryPoint = "TNDiscard")]
			public static extern Int32 TNDiscard(IntPtr tnccConv, string szFormat, string szItem, byte[] data, uint dwDataLen, Int64 dwFilledBytes, Int64 dwAvailableBytes, Int32 bUncompressed);
			[DllImport("talipc64.dll", EntryPoint = "TNGetCookieLen")]
			public static extern Int32 TNGetCookieLen(IntPtr tnccConv, out uint pdwLen);
			[DllImport("talipc64.dll", EntryPoint = "TNCopyCookie")]
			public static extern Int32 TNCopyCookie(IntPtr tnccConv, byte[] pCookie, uint len);
			[DllImport("talipc64.dll", EntryPoint = "TNRegisterService")]
			public static extern Int32 TNRegisterService(IntPtr tncCont, string szService, string szTopic, ushort wDesirability);
			[DllImport("talipc64.dll", EntryPoint = "TNDeregisterService")]
			public static extern Int32 TNDeregisterService(IntPtr tncCont, string szService, string szTopic);
			[DllImport("talipc64.dll", EntryPoint = "TNClose")]
			public static extern Int32 TNClose(IntPtr tncContext);
			[DllImport("talipc64.dll", EntryPoint = "TNInit")]
			public static extern Int32 TNInit(out IntPtr tncContext, Int32 bDirectCallback);
			[DllImport("talipc64.dll", EntryPoint = "TNSetDefDDEProcs")]
			public static extern Int32 TNSetDefDDEProcs(IntPtr tncCont, TALIPC32.TNDDEPROCS74 tndpProc);
		}
		#endregion private data and methods
	}
}

/*
 * Wraps a native permission library, shows formatted message boxes, and tracks whether the add-in
 * is running through a named mutex. Perms passes a program ID to get a permission context, then
 * checks two permission lists against that context. Popper funnels every overload into one method
 * that formats the text and parents the box to the host's main window. RunState lets any process
 * probe whether the mutex is already owned.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using System.Diagnostics;
using System.Security.Cryptography;

namespace CalmeVo
{
    public static class Perms
	{
        /// <summary>
        /// Each wrapper below treats a zero result from these imports as failure and any other
        /// value as success.
        /// </summary>
        [DllImport("rtyperm32",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt16 MimedorYPermValidatePassword([MarshalAs(UnmanagedType.LPStr)]string password);

        [DllImport("rtyperm32",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt16 MimedorGetYPermUserInfo([MarshalAs(UnmanagedType.LPStr)]StringBuilder user, [MarshalAs(UnmanagedType.LPStr)]StringBuilder domain);

        [DllImport("rtyperm32",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int MimedorGetYPermContext(IntPtr szUser, IntPtr szDomain, uint flags, string szProgramID);

        [DllImport("rtyperm32",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.StdCall)]
        private static extern UInt16 MimedorCheckPermList(Int32 iContext, string szPermList);

        public static bool CheckPassword(string password)
        {
            return MimedorYPermValidatePassword(password) != 0;
        }

        public static bool IsLoggedIn()
        {
			// Both buffers go to the native call with 1024 capacity and start as a run of spaces;
			// their contents are not read afterwards, so only the return code matters.
			StringBuilder user = new StringBuilder(1024);
			StringBuilder domain = new StringBuilder(1024);
			user.Append("                                          ");
			domain.Append("                                          ");
			return MimedorGetYPermUserInfo(user, domain) != 0;
        }

        public static bool IsPermedForExcel()
        {
            string programId = "APPLICATION=MitaTiaForExcel";
            // A context of zero or below means none was obtained, so no permission lists are
            // checked.
            Int32 nResult = MimedorGetYPermContext(IntPtr.Zero, IntPtr.Zero, 0, programId);
            if (nResult <= 0)
                return false;

            // Both permissions are required; the first one that fails returns false, and the
            // second is then never checked.
            string permList = "MITATIAFOREXCEL:PERMIT";
            if (MimedorCheckPermList(nResult, permList) == 0)
                return false;

            permList = "MITATIA:ORDERENTRYSCRIPTING";
            if (MimedorCheckPermList(nResult, permList) == 0)
                return false;

            return true;
        }
    }
    
    public static class Popper
    {
        public static void Pop(string fmt, params Object[] arguments)
        {
            Pop(System.Windows.Forms.MessageBoxIcon.Information, fmt, arguments);
        }
        public static void Error(string fmt, params Object[] arguments)
        {
            Pop(System.Windows.Forms.MessageBoxIcon.Error, fmt, arguments);
        }
        /// <summary>
        /// Queuing on a thread-pool thread lets the caller return without waiting for the modal box
        /// to be dismissed.
        /// </summary>
        public static void ErrorAsync(string fmt, params Object[] arguments)
        {
            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
            {
                Pop(System.Windows.Forms.MessageBoxIcon.Error, fmt, arguments);
            });
        }
        public static void Pop(System.Windows.Forms.MessageBoxIcon icon, string fmt, params Object[] arguments)
        {
            Pop(System.Windows.Forms.MessageBoxButtons.OK, icon, fmt, arguments);
        }
        
        public static string Title { get { return "Beltafen EMS for Microsoft Excel"; } }

        public static void Pop(System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon, string fmt, params Object[] arguments)
        {
            string msg = String.Format(fmt, arguments);

            // The host's main window becomes the owner so the message box stays in front of it;
            // MainWindowHandle is zero when the process has no main window, and the box then has
            // no owner (Mono's message box fails on a zero owner handle).
            IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
            // AssignHandle wraps the existing host window without creating a new one;
            // ReleaseHandle then detaches it so the wrapper no longer tracks that window.
            System.Windows.Forms.NativeWindow win32window = new System.Windows.Forms.NativeWindow();
            win32window.AssignHandle(hWnd);
            System.Windows.Forms.MessageBox.Show(hWnd == IntPtr.Zero ? null : win32window, msg, Title, buttons, icon);
            win32window.ReleaseHandle();
        }
    }
    
    public static class RunState
    {
        /// <summary>
        /// With running true, the mutex is taken without waiting, and _held stays false if another
        /// owner already has it. With running false, the mutex is released, and any exception, such
        /// as releasing a mutex this thread doesn't own, is swallowed.
        /// </summary>
        public static void SetState(bool running) 
        {
            try 
            {
                if (running) 
                {
                    if (_mutex.WaitOne(0))
                        _held = true;
                }
                else 
                {
                    _mutex.ReleaseMutex();
                    _held = false;
                }
            } 
            catch(Exception) 
            {
            }
        }

        /// <summary>
        /// Returns true if this process holds the mutex or a zero-timeout wait fails because
        /// someone else owns it. A successful probe is released at once so it leaves no ownership
        /// behind, and any exception returns false.
        /// </summary>
        public static bool IsStarted() 
        {
            try
            {
                if (_held)
                    return true;
                if (_mutex.WaitOne(0))
                {
                    _mutex.ReleaseMutex();
                    return false;
                }
                else 
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Named, so every process opening this name shares one mutex; it is created without
        /// initial ownership.
        /// </summary>
        static Mutex _mutex = new Mutex(false, "MITATIAFOREXCEL_STARTED");

        /// <summary>
        /// Volatile so IsStarted on any thread sees the latest value written by SetState.
        /// </summary>
        static volatile bool _held;
    }
}

using System;
using MitaTia.Api.Perms;

namespace MitaTia.Api.Exceptions
{
	/// <summary>
	/// Permission-layer error; constructors are internal, so callers can catch it but never raise
	/// it.
	/// </summary>
	public class ToolkitPermsException : ApplicationException
	{
		internal ToolkitPermsException(string message) : base(message){}
		internal ToolkitPermsException(string message, Exception ex) : base(message, ex) { }

		/// <summary>
		/// This should be called by the PERMS control ONLY... when exiting... and anticipating an exception on thread kill.
		/// All PERMS code was supposed to be on the STAThread (form or order form objects on the main message pump).  However,
		/// this proved to be problemmatic, so there needed to be a mechanism for notifying that the PERMS timer was about to
		/// be shutdown and that no further entry into toolkit code is permissable by custom PERMS controls.  Interestingly, the
		/// good process does the following: 
		/// 
		/// 1.  sets PERMS running to false
		/// 2.  waits for PERMS_SLEEP_SYNC_EVENT (the toolkit thread)
		/// 3.  closes the thread
		/// 
		/// but, all that does is stop the code from running unless caught in the infinite toolkit loop... which it often is not.  Specifically, the control's
		/// main thread is also where the error handling bubbles up.  We trap w/ this ToolkitPermsException, but don't warp up into anything else.  We just return
		/// such that the control thread terminates quietly instead of throwing up all over the AppDomain, but also notify of the error as all exceptions
		/// should be notified.
		/// </summary>
		public static void CleanExit() {
			// Only stops the permission layer; nothing is thrown here, so a thread leaving through
			// this call ends quietly.
			ToolkitPerms.Stop();
		}
	}
}

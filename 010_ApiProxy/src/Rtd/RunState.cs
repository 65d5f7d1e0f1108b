using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ApiProxy.Rtd
{
    [ComVisible(false)]
    public static class RunState
    {
        /// <summary>
        /// Unnamed, so it only works inside this process; it records whether the server is up by
        /// which thread holds it.
        /// </summary>
        private static readonly Mutex _mutex = new Mutex(false, null);
        private static bool _running;
        private static bool _stopped;
        private static object _lock = new object();

        /// <summary>
        /// Sets the state of the RTD server. Can be true (running), false (stopped)
        /// </summary>
        /// <param name="isRunningNow">set to true if RTD server is really up and running</param>
        public static void SetState(bool isRunningNow)
        {
            Log.Trace("RunState: SetState {0}", isRunningNow);
            try
            {
                lock (_lock)
                {
                    if (isRunningNow)
                    {
                        _running = true;
                        _stopped = false;
                        // The zero timeout never blocks; if another thread holds the mutex this
                        // call does not get it.
                        _mutex.WaitOne(0);
                    }
                    else
                    {
                        _running = false;
                        _stopped = true;
                        // Throws unless the calling thread owns the mutex; the catch below ignores
                        // that, and the flags are already set by then.
                        _mutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception)
            {
                
                
            }
        }

        /// <summary>
        /// Check the running status of the RTD server. Usual semantics are:
        /// 1) Excel/Perl is started
        /// 2) RTD is called with connect() and RunState.SetState(true) is called
        /// --- RTD Server is up and running ---
        /// 3) Excel/Perl terminates normally
        /// 4) RTD is called with disconnect() and RunState.SetState(false) is called
        /// 5) RTD Server thread may still be running for some time until the _mutex is released in #4
        /// </summary>
        /// <returns>true if it started, false is stopped</returns>
        public static bool IsStarted()
        {
            // Explicit flags win; the mutex is checked only if SetState has never been called.
            try
            {
                lock (_lock)
                {
                    // considered running if Excel/Perl indicated that and the mutex wasn't released
                    if (_running)
                        return true;

                    // considered not running if Excel/Perl indicated that
                    if (_stopped)
                        return false;

                    // neither excel/perl asked to stop, so use the mutex semantics:             
                    // if we can lock it, then it isn't already locked by another thread, hence the server isn't up
                    if (_mutex.WaitOne(0))
                    {
                        // Got it, so no other thread holds it; release at once so this check
                        // leaves no hold behind.
                        _mutex.ReleaseMutex();
                        return false;
                    }

                    // else we couldn't lock it, because another thread holds it means it is owned by another thread, i.e., the server is still up
                    return true;
                }
            }
            catch
            {
                // Any error counts as stopped, so the order state shows "Stopped".
                return false;
            }
        }
    }
}

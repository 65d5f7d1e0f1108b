using System;
using System.Threading;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

using MitaTia.Api.Communication;
using MitaTia.Api.Data;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// Static logging facade; all state is process-wide and every access to ctx goes through _lock.
    /// </summary>
    public class MessageAppEx
    {
        /// <summary>
        /// Created on first log call if still null, so logging after CloseLog silently starts a new
        /// non-lazy context.
        /// </summary>
        public static IToolkitLog ctx = null;

        public static event EventHandler<LogTextEventArgs> OnLog;
        public static event EventHandler<LogDataEventArgs> OnData;

        public static void LogSev(Severity sev, string fmt, params object[] args)
        {
            LogSevInternal( sev, fmt, args );
            // .NET style log event
            try
            {
                // Copy the delegate first so a handler unsubscribing on another thread cannot null
                // it between the check and the call.
                EventHandler<LogTextEventArgs> ev = OnLog;
                if (ev != null)
                {
                    // string.Format runs here a second time; a bad format string throws after the
                    // entry was already written by LogSevInternal and is swallowed below.
                    ev( null, new LogTextEventArgs( sev, string.Format( fmt, args ) ) );
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Same as log sev but doesn't throw LogText event.  Used below for these specialized cases.
        /// </summary>
        private static void LogSevInternal(Severity sev, string fmt, params object[] args)
        {
            // Should this logging code also go through MIMEDOR Toolkit?  But MIMEDOR Toolkit
            // may not report invalid field exceptions, for example, because only 
            // the first time such a field is accessed is it an exception, after that
            // it doesn't go through Toolkit as decorated with an exception; it is
            // reported as a raw error value, i.e. rather than an exception you get
            // fld.Error.Value = error code.  To get around it you have to call something
            // such as fld.StringValue, in which case there is an exception (because at 
            // that point trying to read the field as a string which is an error).  Anyway,
            // we want such exceptions to be retrieved from the error value in a field
            // to be logged, which is why we don't use MIMEDOR Toolkit for the below code.

            lock (_lock)
            {
                // Lazily creates the default context; InitLazyLog must run before the first log
                // call to take effect.
                if (ctx == null)
                {
                    ctx = new ToolkitLogContext();
                }
                ctx.Log( sev, fmt, args );
            }
        }

        /// <summary>
        /// Initializes the logging to be "lazy" in order to reduce lag when the
        /// MIMEDOR Toolkit initializes the dynafields.  By default logging is initialized
        /// anyway before connection threads are created thereby causing a delay in the
        /// server's processing of the client's messages.
        /// </summary>
        /// <param name="appName">If 'shareLog' is true this specifies the application name to share the logfile with.</param>
        /// <param name="shareLog">If true then the current application shares a logfile with a peer named 'appName'.</param>
        public static void InitLazyLog(string appName = null, bool shareLog = false)
        {
            lock (_lock)
            {
                if (ctx != null)
                {
                    // The old context is disposed before being replaced, so messages it still held
                    // are dropped unless Shutdown ran first.
                    ctx.Dispose();      
                }
                ctx = new ToolkitLazyLogContext(appName, shareLog);
            }
        }

        public static void CloseLog()
        {
            lock (_lock)
            {
                if (ctx != null)
                {
                    ctx.Dispose();
                }
                // Cleared so the next log call builds a fresh default context instead of using a
                // disposed one.
                ctx = null;
            }
        }

        /// <summary>
        /// Gives a chance to log messages, especially queued events to get processed before
        /// shutdown, because if not, by calling CloseLog ctx is gone and a log message messes
        /// up on ctx being null (i.e. from the individual Application object destructors).
        /// </summary>
        public static bool Shutdown(int timeout = -1)
        {
            lock (_lock)
            {
                if (ctx != null)
                {
                    // Returns the context's own result; true also when there is no context, since
                    // nothing is pending.
                    return ctx.Shutdown(timeout);
                }
            }
            return true;
        }

        public static void LogException(Exception ex)
        {
            Type exType = ex.GetType();
            // Newlines are flattened so the header stays on one log line.
            string str = RemoveNewLines(
                    string.Format(
                            "Toolkit: Exception of type {0} thrown",
                            exType.Name));

            // Only this first line raises OnLog; the chain and stack trace below go only to the
            // context.
            LogSev(Severity.Trace, "{0}", str);
            LogSevInternal(Severity.Trace, "-----Exception Chain-----");

            // The outermost exception is the innermost thrown exception, because
            // ToolkitException wraps it on a boundary crossing between managed
            // and unmanaged code.
            Exception inner = ex;
            // Walks outer to inner; each level prints one line, and only the innermost also prints
            // a stack trace.
            while (inner != null)
            {
                exType = inner.GetType();

                // The target site is the function this exception was first thrown from.
                MethodBase method = inner.TargetSite;
                string placeThrown;

                if (method != null)
                {
                    string methodName = method.Name;
                    placeThrown = string.Format("Toolkit:     <{0}> \"{1}\" thrown from {2}", exType.Name, inner.Message, methodName);
                }
                else
                {
                    // A null TargetSite means the exception object was built but never thrown.
                    placeThrown = string.Format("Toolkit:     <{0}> \"{1}\" not yet thrown", exType.Name, inner.Message);
                }
                string placeThrownSingleLine = RemoveNewLines(placeThrown);
                LogSevInternal(Severity.Trace, "{0}", placeThrownSingleLine);

                // Log stack trace at the end of each wrapper chunk, which ends with
                // a non-wrapped exception.
                if (inner.InnerException == null)
                {
                    // The innermost exception has no InnerException, so the stack trace is logged
                    // exactly once per chain.
                    LogStackTrace(inner);
                }

                inner = inner.InnerException;
            }
        }

        private static void LogStackTrace(Exception ex)
        {
            String stackTrace = ex.StackTrace;
            if (stackTrace == null)
            {
                // In this case we print out the current stack trace, which may not be informative
                LogSevInternal(Severity.Trace, "No stack trace contained in innermost exception!");
                LogSevInternal(Severity.Trace, "Current stack trace is");
                // Falls back to the logger's own stack, which shows where logging happened rather
                // than where the fault arose.
                stackTrace = Environment.StackTrace;
            }
            else
            {
                // Indicates that the displayed stack trace is the one inside the innermost exception
                LogSevInternal(Severity.Trace, "Stack trace of innermost exception.");
            }
            // Splitting on '\n' alone leaves a trailing '\r' on each line for Windows line
            // endings.
            foreach (String traceLine in stackTrace.Split(new char[] { '\n' }))
            {
                // Each line of the stack trace needs to be logged separately, otherwise it fails
                // to show up in the log.
                LogSevInternal(Severity.Trace, "    - {0}", traceLine);
            }
            LogSevInternal(Severity.Trace, "End stack trace.");
        }

        // This is to make logging more predictable and prevent some exception infrastructure from not getting to the log
        private static string RemoveNewLines(string str) { return string.Join(" ", str.Split('\n')); }

        // Helper to output a datablock to the Toolkit log
        private static void ldb(Severity iSev, int n, string fmt, params object[] args)
        {
            // Prefix ties every line of one block to its number, e.g. "[DataBlock/7]
            // [0,1,1234][...]".
            string sFormat = string.Format("[DataBlock/{0}] ", n);
            LogSevInternal( iSev, sFormat+fmt, args );
        }

        public static bool LogData
        {
            get { return _logData; }
        }

        public static bool LogMessages
        {
            get { return _logMessages; }
        }

        public static bool LogObjects
        {
            get { return _logObjects; }
        }

        /// <summary>
        /// Read toolkit configuration at first invocation
        /// </summary>
        private static void InitLog()
        {
            // Not locked; two first callers may both read the config, which yields the same flags
            // either way.
            if (!_initLog)
            {
                _initLog = true;
                ConfigSection cs = new ConfigSection( "MimedorToolkit" );
                // Only "y" in any case turns logging on; a missing key defaults to "N".
                _logData = cs.GetValue( "LogData", "N" ).ToLower() == "y";
                _logObjects = cs.GetValue( "LogObjects", "N" ).ToLower() == "y";
                _logMessages = cs.GetValue( "LogMessages", "N" ).ToLower() == "y";
            }
        }

        // These functions output diagnostic information to the Toolkit log

        internal static void LogDataBlock( Severity iSev, IDataBlock block )
        {
            InitLog();
            if (!_logData)
                return;
            
            // Interlocked so concurrent blocks get distinct numbers; lines from different blocks
            // can still interleave.
            int nBlock = Interlocked.Increment( ref _logBlockNumber );
            // Header gives the row count; each field line follows as
            // [row,field,fieldId][type][value].
            ldb( iSev, nBlock, "[{0} rows]", block.Count );
            int nRow = 0;
            foreach (IRow row in block)
            {
                int nField = 0;
                foreach (IField fld in row)
                {
                    ldb( iSev, nBlock, "[{0},{1},{2}][{3}][{4}]",
                        nRow, nField, fld.FieldInfo.ID, fld.Type, fld.ToString() );
                    ++nField;
                }
                ++nRow;
            }
        }

        internal static void LogObjectCreateOrDispose( object obj, long id, bool construct )
        {
            InitLog();
            if (!_logObjects)
                return;

            LogSev( Severity.Info, "[Object/{0}/{1}][{2}]", 
                id, construct ? "Construct" : "Dispose", obj.GetType().ToString() );
        }

        internal static void LogProtocolMessage( TraceMessage m )
        {
            InitLog();
            // Work continues if either the config flag is on or an OnData subscriber exists.
            if (!_logMessages && OnData == null)
                return;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat( "[Message/{0}][Object/{1}][{2}]", m.m_dir == TraceMessage.MessageDir.Incoming ? "Receive" : "Send", m.m_objectId, m.m_type );
            if (m.m_machine != null) sb.AppendFormat( "  (machine={0})", m.m_machine );
            if (m.m_service != null) sb.AppendFormat( "  (service={0})", m.m_service );
            if (m.m_topic != null) sb.AppendFormat( "  (topic={0})", m.m_topic );
            if (m.m_item != null) sb.AppendFormat( "  (item={0})", m.m_item );
            if (m.m_format != null) sb.AppendFormat( "  (format={0})", m.m_format );
            if (m.m_result != null) sb.AppendFormat( "  (result={0})", m.m_result );
            if (m.m_data != null) sb.AppendFormat( "  (data {0} bytes)", m.m_data.ByteCount );
            if (m.m_notLastPage != null) sb.AppendFormat( "  (notLastPage={0})", m.m_notLastPage );
            // The summary line is written only when configured, even though it is always built.
            if (_logMessages)
            {
                LogSev( Severity.Info, "{0}", sb.ToString() );
            }

            if (m.m_data != null)
            {
                IDataBlock block;
                // Blocks of 2 MB (0x200000 bytes) or more are not parsed; a placeholder block is
                // logged in their place.
                if (m.m_data.ByteCount < 0x200000 /* 2 MB */)
                {
                    try
                    {
                        block = m.m_data.GetDataAsBlock();
                    }
                    catch (Exception)
                    {
                        // It did not parse for some reason;  log that specially by creating a synthetic data block
                        // containing a special field that says just that.
                        Field fld = new Field( FieldInformation.GetFieldInformation( 6332, true ), FieldType.StringScalar, "BLOCK CANNOT BE READ" );
                        // Synthetic one-row, one-field block so LogDataBlock and OnData receive
                        // the same shape as real data.
                        Row row = new Row( new Field[] { fld } );
                        block = new DataBlock( new Row[] { row } );
                    }
                }
                else
                {
                    Field fld = new Field( FieldInformation.GetFieldInformation( 6332, true ), FieldType.StringScalar, "BLOCK TOO LARGE FOR LOGGING" );
                    Row row = new Row( new Field[] { fld } );
                    block = new DataBlock( new Row[] { row } );
                }
                // Still gated by LogData inside, so OnData can fire with a block that is never
                // written to the log.
                LogDataBlock( Severity.Info, block );
                // .NET style log event
                try
                {
                    EventHandler<LogDataEventArgs> ev = OnData;
                    if (ev != null)
                    {
                        // Any message type other than RequestData or AdviseData is reported as
                        // ExecutionRequest.
                        ev( null, new LogDataEventArgs( Severity.Info,
                            m.m_type == TraceMessage.MessageType.RequestData ? LogDataEventArgs.DataType.RequestData :
                            m.m_type == TraceMessage.MessageType.AdviseData ? LogDataEventArgs.DataType.AdviseData : LogDataEventArgs.DataType.ExecutionRequest,
                            m.m_item, block ) );
                    }
                }
                catch
                { }
            }
        }

        private static object _lock = new object();
        private static int _logBlockNumber = 0;
        private static bool _logData = false;
        private static bool _logMessages = false;
        private static bool _logObjects = false;
        private static bool _initLog = false;
    }
}

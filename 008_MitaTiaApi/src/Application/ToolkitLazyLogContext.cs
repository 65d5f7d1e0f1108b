using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// A log that only queues entries on the calling thread; one background task writes them, so
    /// logging adds no file work to the caller. With shareLog the entries go to the log file of
    /// the peer named appName.
    /// </summary>
    public class ToolkitLazyLogContext : ToolkitLogContext
    {
        private readonly BlockingCollection<string> _queue = new BlockingCollection<string>();
        private readonly Task _writer;

        public ToolkitLazyLogContext(string appName, bool shareLog)
            : base(shareLog ? appName : null)
        {
            _writer = Task.Factory.StartNew(() =>
            {
                foreach (string line in _queue.GetConsumingEnumerable())
                    Write(line);
            }, TaskCreationOptions.LongRunning);
        }

        public override void Log(Severity sev, string fmt, params object[] args)
        {
            string line = Format(sev, fmt, args);
            try
            {
                _queue.Add(line);
            }
            catch (InvalidOperationException)
            {
                // After Shutdown the entry is written at once.
                Write(line);
            }
        }

        /// <summary>
        /// Waits up to timeout ms (-1: no limit) until every queued entry is written.
        /// </summary>
        public override bool Shutdown(int timeout)
        {
            if (!_queue.IsAddingCompleted)
                _queue.CompleteAdding();
            return _writer.Wait(timeout);
        }

        public override void Dispose()
        {
            if (!_queue.IsAddingCompleted)
                _queue.CompleteAdding();
            base.Dispose();
        }
    }
}

using System;
using System.Threading;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// Gives an object the unique id that its log lines carry as [Object/id], and logs its
    /// construction and disposal when LogObjects is on.
    /// </summary>
    public class Tracker : IDisposable
    {
        private static long s_nextId = 0;
        private readonly object _owner;
        private bool _disposed = false;

        public Tracker(object owner)
        {
            _owner = owner;
            ID = Interlocked.Increment(ref s_nextId);
            MessageAppEx.LogObjectCreateOrDispose(owner, ID, true);
        }

        public long ID { get; private set; }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            MessageAppEx.LogObjectCreateOrDispose(_owner, ID, false);
        }
    }
}

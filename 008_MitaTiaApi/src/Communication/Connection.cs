using System;
using System.Collections.Generic;
using System.Linq;

using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// A Connection is a TSIP node (machine, service, and topic) bound to a particular Protocol.  A Connection is owned by a single query.  The connection remains
    /// open only during the time of the query's call to Connect() to its call to Disconnect().  At that time, a Query can call Connect() again.
    /// </summary>
    public abstract class Connection : IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose, or the finalizer running after one, does
        /// nothing.
        /// </summary>
        bool _disposed = false;
        internal Application.Tracker _tracker;
        string _permBlocks;

        /// <summary>
        /// Releases resources when the connection is finalized.
        /// </summary>
        ~Connection()
        {
            Dispose(false);
        }
        /// <summary>
        /// disposes this connection, ensuring unmanaged resources are cleaned up and garbage collector suppression
        /// is performed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Gets whether or not this connection has been disposed.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return _disposed;
            }
        }
        /// <summary>
        /// Deterministically disposes of unmanaged resources.
        /// </summary>
        /// <param name="disposing">true if we have been invoked in the Dispose() method; false if we have been invoked during Finalization</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
            if (disposing)
            {
                // Only on the explicit Dispose path; the finalizer path leaves the tracker alone
                // because it may already have been finalized.
                _tracker.Dispose();
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Zero stands in for "no tracker" so trace and log calls never have to null-check.
        /// </summary>
        internal long TrackerId
        {
            get
            {
                if (_tracker == null)
                    return 0;
                return _tracker.ID;
            }
        }

        internal abstract void AttachQuery(Query query);
        internal abstract void DetachQuery(Query query);

        /// <summary>
        /// Returns true if the query is connected to the subscription data server.  Typically, checking for false and raising an exception is a good way to 
        /// return errors to the user.
        /// 
        /// Note:  If you are using AsyncQuery, using this in combination with polling isn't very useful.  
        /// </summary>
        public abstract bool Connected
        {
            get;
        }

        /// <summary>
        /// Gets the Machine specification of this connection.
        /// </summary>
        public abstract string Machine
        {
            get;
        }

        /// <summary>
        /// Gets the Service specification of this connection.
        /// </summary>
        public abstract string Service
        {
            get;
        }

        /// <summary>
        /// Gets the Topic specification of this connection.
        /// </summary>
        public abstract string Topic
        {
            get;
        }

        /// <summary>
        /// Gets the Perm Blocks for this connection.
        /// <remarks>
        /// NB:  Takes the value ADMIN,DOTNETTOOLKIT,EXCHANGE,MKTSOURCE,USER by default.
        /// </remarks>
        /// </summary>
        public string PermBlocks
        {
            get
            {
                return _permBlocks;
            }
            // Normalises the value: upper case, split on commas, trimmed, empty entries and
            // duplicates dropped, USER and DOTNETTOOLKIT always added, then sorted. For example, "
            // mktsource,,user, Mktsource" becomes "DOTNETTOOLKIT,MKTSOURCE,USER". A null value
            // gives "DOTNETTOOLKIT,USER".
            set
            {
                string[] blocks = (value ?? "").ToUpper().Split(',');
                Dictionary<string, bool> newBlocks = new Dictionary<string, bool>();
                foreach (var block in blocks)
                {
                    string trimmed = block.Trim();
                    if (!string.IsNullOrEmpty(trimmed))
                        newBlocks[trimmed] = true;
                }
                if (!newBlocks.ContainsKey("USER"))
                    newBlocks["USER"] = true; // USER is not opitional
                if (!newBlocks.ContainsKey("DOTNETTOOLKIT"))
                    newBlocks["DOTNETTOOLKIT"] = true; // DOTNETTOOLKIT is not optional

                // Sorting makes the stored string the same whatever order the blocks were given
                // in.
                var blockList = new List<string>(newBlocks.Keys);
                blockList.Sort();
                _permBlocks = string.Join(",", blockList);
            }
        } 

        protected Connection() 
        {
            // This goes through the setter, so the default is stored in its sorted form,
            // ADMIN,DOTNETTOOLKIT,EXCHANGE,MKTSOURCE,USER, which is what the remarks list.
            PermBlocks = "USER,EXCHANGE,ADMIN,DOTNETTOOLKIT,MKTSOURCE";
            _tracker = new Tracker(this);
        }

        /// <summary>
        /// A Terminate is reported through OnTerminate first and is then still passed to every
        /// attached query like any other message.
        /// </summary>
        internal void Dispatch(TalipcMessage msg)
        {
            if (msg.GetMsgType() == TalipcMessage.MessageType.Terminate)
            {
                if (OnTerminate != null ) 
                    OnTerminate(this, new EventArgs());
            }

            // SafeList iterates over a copy, because a query handling a Terminate detaches itself
            // and so removes itself from the list during the loop.
            foreach (Query q in AttachedQueries.SafeList)
            {
                q._OuterReceiveMessage(msg);
            }
        }
        
        internal abstract QueryList AttachedQueries { get; }

        internal abstract bool DoesSendTerminate { get; }

        internal abstract void SetUserToken(string glx2Token);

        internal abstract bool _SendExecute(string szItem);
        internal abstract bool _SendRequest(string szItem, string szFormat, bool usePaged = false);
        internal abstract bool _SendAdvise(string szItem, string szFormat);
        internal abstract bool _SendUnadvise(string szItem, string szFormat);
        internal abstract bool _SendTerminate();
        internal abstract bool _SendPoke(string szItem, string szFormat, byte[] pData, int nLen);
        internal abstract bool _SendExecuteAck(UInt32 nStatus, string szItem);

        /// <summary>
        /// subscribe to this event to receive termination notifications from the connection.
        /// </summary>
        public event EventHandler OnTerminate;

        /// <summary>
        /// an abstract class for connection instances to use when creating connection-specific conversation objects.
        /// </summary>
        public abstract class Conversation {
            protected Conversation() { }
        }
    }
}

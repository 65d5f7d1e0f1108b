using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using MitaTia.Api.Data;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// An asynchronous query utilizing Task and Observable libraries from .NET 4.5.
    /// <seealso cref="AsyncQuery"/>
    /// </summary>
	public class AsyncQueryEx : AsyncQuery
	{
        /// <summary>
        /// Utility class to manage multimaps.
        /// </summary>
        /// <typeparam name="T1">type 1</typeparam>
        /// <typeparam name="T2">type 2</typeparam>
        public class TupleList<T1, T2> : List<Tuple<T1, T2>>
        {
            /// <summary>
            /// Finds the tuple list element by item, returns Item2.
            /// </summary>
            /// <param name="item">Item1</param>
            /// <returns>Item2, or the default value.</returns>
            public T2 Find(T1 item)
            {
                // Items are compared with Equals on Item1, and the first match wins. When a key
                // has been added twice, only the older entry is seen until it is removed.
                T2 retval = default(T2);

                // This is a linear scan, so lookups cost grow with the number of pending
                // operations.
                int idx = FindIndex(x => x.Item1.Equals(item));
                if (idx >= 0)
                {
                    retval = this[idx].Item2;
                }

                return retval;
            }
            /// <summary>
            /// Tuple add
            /// </summary>
            /// <param name="item">Item1</param>
            /// <param name="item2">Item2</param>
            public void Add(T1 item, T2 item2)
            {
                Add(new Tuple<T1, T2>(item, item2));
            }
            /// <summary>
            /// Tuple remove.
            /// </summary>
            /// <param name="item">Item1</param>
            /// <returns>removed record in Item2</returns>
            public T2 Remove(T1 item)
            {
                // Removes only the first match, so duplicate keys are completed one at a time in
                // the order they were added. A miss returns default(T2), which is null for the
                // reference types used here.
                T2 retval = default(T2);

                int idx = FindIndex(x => x.Item1.Equals(item));
                if (idx >= 0)
                {
                    retval = this[idx].Item2;
                    this.RemoveAt(idx);
                }

                return retval;
            }
        }

        private Subject<ExecuteEventArgs> m_execute = new Subject<ExecuteEventArgs>();
        private Subject<EventArgs> m_terminate = new Subject<EventArgs>();

        /// <summary>
        /// Construct an asynchronous query 
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="machine"></param>
        /// <param name="service"></param>
        /// <param name="topic"></param>
        /// <param name="threadModel"></param>
		public AsyncQueryEx(Protocol protocol, string machine, string service, string topic, IAsyncThreading threadModel = null)
			: base(protocol, machine, service, topic, threadModel)
		{
		}

        /// <summary>
        /// Pending operations are keyed by item or execute string only. Two concurrent calls on the
        /// same key are matched to replies in the order they were added, not by any reply id.
        /// </summary>
        private TupleList<string, TaskCompletionSource<AckEventArgs>> m_exeTcsList = new TupleList<string, TaskCompletionSource<AckEventArgs>>();
        private TupleList<string, TaskCompletionSource<DataEventArgs>> m_reqTcsList = new TupleList<string, TaskCompletionSource<DataEventArgs>>();
        private TupleList<string, TaskCompletionSource<AckEventArgs>> m_pokTcsList = new TupleList<string, TaskCompletionSource<AckEventArgs>>();
        private TupleList<string, Subject<DataEventArgs>> m_advSubjectList = new TupleList<string, Subject<DataEventArgs>>();

        /// <summary>
        /// Executes command on the server. This task returns AckEventArgs unless there was an
        /// error. In which case the completion is an exception holding the AckEventArgs.
        /// </summary>
        /// <param name="execute">execute command.</param>
        /// <returns>task</returns>
        /// <see cref="AckExecption"/>
        public Task<AckEventArgs> ExecuteEx(string execute)
        {
            // The pending entry is registered before Execute sends. This way a reply arriving on
            // another thread always finds it.
            TaskCompletionSource<AckEventArgs> tcs = new TaskCompletionSource<AckEventArgs>();
            lock (m_exeTcsList)
            {
                m_exeTcsList.Add(execute, tcs);
            }

            try
            {
                Execute(execute);
            }
            catch(Exception)
            {
                // A synchronous throw (for example, a null argument) removes the entry and fails
                // the task with status 6. The task then completes immediately instead of waiting
                // for a reply that will never come.
                lock (m_exeTcsList)
                {
                    m_exeTcsList.Remove(execute);
                }
                tcs.SetException(new AckExecption(new AckEventArgs(execute, 6)));
            }

            return tcs.Task;
        }
        /// <summary>
        /// Request data. This task has the result DataEventArgs. In case of error the completion is
        /// an exception holding AckEventArgs.
        /// </summary>
        /// <param name="item">item to request</param>
        /// <param name="format">format to use</param>
        /// <returns>task result</returns>
        public Task<DataEventArgs> RequestEx(string item, string format)
        {
            // The entry is registered before sending, for the same reason as in ExecuteEx. The
            // first reply for the item completes the task, so later pages of a paged reply go to
            // the plain callbacks.
            TaskCompletionSource<DataEventArgs> tcs = new TaskCompletionSource<DataEventArgs>();
            lock (m_reqTcsList)
            {
                m_reqTcsList.Add(item, tcs);
            }
            try
            {
                Request(item, format);
            }
            catch(Exception)
            {
                lock (m_reqTcsList)
                {
                    m_reqTcsList.Remove(item);
                }
                tcs.SetException(new AckExecption(new AckEventArgs(item, 1)));
            }

            return tcs.Task;
        }
        /// <summary>
        /// Advise an item. This keeps data up-to-date. In case of error the completion is an
        /// exception holding AckEventArgs.
        /// <see cref="AckExecption"/>
        /// </summary>
        /// <param name="item">item to advise</param>
        /// <param name="format">format to use</param>
        /// <returns>observable of advised data</returns>
        public IObservable<DataEventArgs> AdviseEx(string item, string format)
        {
            // Unlike the other methods, this one does not catch a throw from Advise.
            Subject<DataEventArgs> subject = new Subject<DataEventArgs>();
            lock (m_advSubjectList)
            {
                m_advSubjectList.Add(item, subject);
            }
            Advise(item, format);
            return subject.AsObservable();
        }
        /// <summary>
        /// Unadvise an item.
        /// </summary>
        /// <param name="item">item to unadvise</param>
        /// <param name="format">format to use</param>
        public void UnadviseEx(string item, string format)
        {
            // Only the first subject for the item is removed. Its observers are neither completed
            // nor errored; they simply stop receiving updates.
            lock (m_advSubjectList)
            {
                m_advSubjectList.Remove(item);
            }
            Unadvise(item, format);
        }
        /// <summary>
        /// Poke an item. In case of error the completion is an exception holding AckEventArgs.
        /// <see cref="AckExecption"/>
        /// </summary>
        /// <param name="item">item to poke</param>
        /// <param name="data">data to poke</param>
        /// <returns></returns>
        public Task<AckEventArgs> PokeEx(string item, RawData data)
        {
            // The entry is registered before Poke sends, matching the other task methods. A
            // synchronous throw fails the task with status 5.
            TaskCompletionSource<AckEventArgs> tcs = new TaskCompletionSource<AckEventArgs>();
            lock (m_pokTcsList)
            {
                m_pokTcsList.Add(item, tcs);
            }

            try
            {
                Poke(item, data);
            }
            catch(Exception)
            {
                lock (m_pokTcsList)
                {
                    m_pokTcsList.Remove(item);
                }
                tcs.SetException(new AckExecption(new AckEventArgs(item, 5)));
            }

            return tcs.Task;
        }

        /// <summary>
        /// Execute callback as an Observable.
        /// </summary>
        public IObservable<ExecuteEventArgs> OnExecuteEx
        {
            // Created once; unlike the termination subject, it is never completed.
            get { return m_execute; }
        }
        /// <summary>
        /// Termination callback, as an Observable.
        /// </summary>
        public IObservable<EventArgs> OnTerminateEx
        {
            get { return m_terminate; }
        }

        #region Implementation (Not for general use)

        /// <summary>
        /// Each override gives the task or observable layer the first chance at an event. The base
        /// class event fires only when no pending entry claimed it.
        /// </summary>
        public override void ExecuteAckCallback(AckEventArgs aea)
        {
            if(!OnExecuteAckHandler(aea))
            {
                base.ExecuteAckCallback(aea);
            }
        }
        public override void OtherAckCallback(AckEventArgs aea)
        {
            if(!OnOtherAckHandler(aea))
            {
                base.OtherAckCallback(aea);
            }
        }
        public override void RequestDataCallback(DataEventArgs dea)
        {
            if(!OnRequestDataHandler(dea))
            {
                base.RequestDataCallback(dea);
            }
        }
        public override void AdviseDataCallback(DataEventArgs dea)
        {
            if(!OnAdviseDataHandler(dea))
            {
                base.AdviseDataCallback(dea);
            }
        }
        public override void TerminateCallback(EventArgs ea)
        {
            if(!OnTerminateHandler(ea))
            {
                base.TerminateCallback(ea);
            }
        }
        public override void ExecuteCallback(ExecuteEventArgs ea)
        {
            if(!OnExecuteHandler(ea))
            {
                base.ExecuteCallback(ea);
            }
        }

        private bool OnOtherAckHandler(AckEventArgs arg)
        {
            bool retval = false;
            // split the ack bit from the ack type
            int err = arg.Status & 32768;
            int other_ack = arg.Status & 32767;

            // Handle Request acks.
            if (other_ack == 1 && err == 0)
            {
                TaskCompletionSource<DataEventArgs> tcs = null;
                lock (m_reqTcsList)
                {
                    tcs = m_reqTcsList.Remove(arg.Item);
                }
                if(tcs != null)
                {
                    tcs.SetException(new AckExecption(arg));
                }
                retval = tcs != null;
            }
            // Handle Advise acks.
            else if (other_ack == 2 && err == 0)
            {
                Subject<DataEventArgs> subject = null;
                lock (m_advSubjectList)
                {
                    subject = m_advSubjectList.Remove(arg.Item);
                }
                if (subject != null)
                {
                    // The subject is removed before OnError is called, so later data for the item
                    // no longer reaches it.
                    subject.OnError(new AckExecption(arg));
                }
                retval = subject != null;
            }
            // Handle Poke acks. Never send the ack to the advise subject.
            else if (other_ack == 5)
            {
                TaskCompletionSource<AckEventArgs> tcs = null;
                lock (m_pokTcsList)
                {
                    tcs = m_pokTcsList.Remove(arg.Item);
                }
                if (tcs != null)
                {
                    if (err == 32768)
                    {
                        tcs.SetResult(arg);
                    }
                    else
                    {
                        tcs.SetException(new AckExecption(arg));
                    }
                }
                retval = tcs != null;
            }

            return retval;
        }
        private bool OnExecuteAckHandler(AckEventArgs arg)
        {
            TaskCompletionSource<AckEventArgs> tcs = null;
            lock (m_exeTcsList)
            {
                tcs = m_exeTcsList.Remove(arg.Item);
            }
            if (tcs != null)
            {
                // For execute acks, the 32768 bit means the task completes with the ack. Any
                // status without it, including the local status 6, faults the task with an
                // AckExecption.
                if ((arg.Status & 32768) != 0)
                {
                    tcs.SetResult(arg);
                }
                else
                {
                    tcs.SetException(new AckExecption(arg));
                }
            }
            return tcs != null;
        }
        private bool OnRequestDataHandler(DataEventArgs arg)
        {
            TaskCompletionSource<DataEventArgs> tcs = null;
            lock (m_reqTcsList)
            {
                // The first data message for the item completes the task and removes the entry.
                // Any later pages fall through to OnRequestData.
                tcs = m_reqTcsList.Remove(arg.Item);
            }
            if (tcs != null)
            {
                tcs.SetResult(arg);
            }
            
            return tcs != null;
        }
        private bool OnAdviseDataHandler(DataEventArgs arg)
        {
            Subject<DataEventArgs> subject = null;
            lock (m_advSubjectList)
            {
                // Find rather than Remove, so the subject keeps receiving every update until an
                // error ack or UnadviseEx removes it.
                subject = m_advSubjectList.Find(arg.Item);
            }
            if (subject != null)
            {
                subject.OnNext(arg);
            }

            return subject != null;
        }
        private bool OnExecuteHandler(ExecuteEventArgs arg)
        {
            // The subject is a field initialised at construction, so this branch always runs and
            // the base OnExecute event is never raised. The server may send many executes, so the
            // subject is not completed and passes on each one.
            if (m_execute != null)
            {
                m_execute.OnNext(arg);
            }

            return m_execute != null;
        }
        private bool OnTerminateHandler(EventArgs arg)
        {
            // Termination completes the subject after the first event. Because the field is never
            // null, the base OnTerminate event is not raised.
            if (m_terminate != null)
            {
                m_terminate.OnNext(arg);
                m_terminate.OnCompleted();
            }

            return m_terminate != null;
        }

        #endregion
    }
}

/*
 * Moves communication events off the calling thread through a blocking queue drained by one
 * long-running task. Each Dispatch* method wraps its arguments in a Msg and adds it to the queue.
 * The listener started in the constructor takes messages in order and passes each to Dispatch,
 * which subclasses can override to change where callbacks run. A ten-second timer warns when the
 * queue backs up. Dispose stops new additions, cancels the listener, waits for it and then stops
 * the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// Base class for thread-based (thread pool) based threads that queue the messages
    /// even when created on an STA thread (that does not have a message loop).
    /// </summary>
    public class QueuedAsyncThreading : IAsyncThreading
    {
        #region Internal Classes

        /// <summary>
        /// One queued event: sender, message type, arguments and, for Data messages, whether it is
        /// a request reply or an advise update. Properties are set only in the constructor.
        /// </summary>
        protected class Msg
        {
            public Msg(object sender, TalipcMessage.MessageType msgType, EventArgs args, bool response = true)
            {
                Sender = sender;
                MsgType = msgType;
                Args = args;
                Response = response;
            }

            public object Sender { get; private set; }
            public TalipcMessage.MessageType MsgType { get; private set; }
            public EventArgs Args { get; private set; }
            public bool Response { get; private set; }
        }

        #endregion

        public QueuedAsyncThreading()
        {
            // First tick after 10 seconds, then every 10 seconds.
            _timer = new Timer(OnTimer, null, 10000, 10000);
            StartListener();
        }

        private void OnTimer(object state)
        {
            int queueSize = _queue.Count;
            // Swapping the counters back to zero makes each tick report only the last window.
            // Example: a queue of 250 with 120 added and 80 dispatched logs a warning with those
            // numbers, while a queue of 100 or less logs nothing.
            long numAdded = Interlocked.Exchange(ref _numAdded, 0);
            long numDispatched = Interlocked.Exchange(ref _numDispatched, 0);

            if (queueSize > 100)
            {
                MessageAppEx.LogSev(Severity.Warning,
                    "QueuedAsyncThreading: Queue size is {0}.  In last 10 seconds {1} queued and {2} dispatched.", 
                    queueSize, numAdded, numDispatched);
            }
        }

        /// <summary>
        /// Marks the queue complete so later Queue calls are ignored, then cancels the consuming
        /// loop and waits for it. Cancellation can end the loop while messages are still queued,
        /// and those are never dispatched. An AggregateException from Wait is swallowed. A second
        /// call finds _canceller null and skips this part.
        /// </summary>
        public void Dispose()
        {
            if (_canceller != null)
            {
                _queue.CompleteAdding();
                _canceller.Cancel();
                try
                {
                    _listener.Wait();
                }
                catch (AggregateException)
                {
                }
                _canceller = null;
                _listener = null;
            }

            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// The count at the moment of reading. It can change straight away as the listener consumes
        /// messages.
        /// </summary>
        public int QueueSize
        {
            get { return _queue.Count; }
        }

        #region Private Methods

        private void StartListener()
        {
            _canceller = new CancellationTokenSource();
            // LongRunning asks for a dedicated thread, because this loop blocks for the whole
            // lifetime of the object.
            _listener = Task.Factory.StartNew(() => 
            {
                try
                {
                    // Blocks until a message arrives. The loop ends when the queue is complete and
                    // empty. It also ends when the token is cancelled, which throws
                    // OperationCanceledException; that exception is caught below so the task ends
                    // quietly.
                    foreach (var msg in _queue.GetConsumingEnumerable(_canceller.Token))
                    {
                        // An exception from a callback is logged and the loop carries on with the
                        // next message.
                        try
                        {
                            Dispatch(msg);
                        }
                        catch (Exception ex)
                        {
                            MessageAppEx.LogSev(Severity.Warning,
                                "QueuedAsyncThreading: Callback threw {0}", ex);
                        }
                        // Counted even when the callback threw, so the timer's figure is the
                        // number of messages taken off the queue.
                        Interlocked.Increment(ref _numDispatched);
                    }
                }
                catch (OperationCanceledException)
                {
                }

            }, _canceller.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private void Queue(Msg msg)
        {
            try
            { 
                // Add throws InvalidOperationException after CompleteAdding, so a message queued
                // during or after Dispose is dropped quietly.
                _queue.Add(msg);
                Interlocked.Increment(ref _numAdded);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// By default the AsyncQuery callbacks are called directly on the listener thread. A
        /// message with any other sender type, or with arguments of the wrong type, is ignored.
        /// </summary>
        protected virtual void Dispatch(Msg msg)
        {
            AsyncQuery aq = msg.Sender as AsyncQuery;
            if (aq == null)
            {
                return;
            }

            switch (msg.MsgType)
            {
                case TalipcMessage.MessageType.Data:
                {
                    DataEventArgs dea = msg.Args as DataEventArgs;
                    if (dea != null)
                    {
                        if (msg.Response)
                        {
                            aq.RequestDataCallback(dea);
                        }
                        else
                        {
                            aq.AdviseDataCallback(dea);
                        }
                    }
                }
                break;

                case TalipcMessage.MessageType.ExecuteAck:
                {
                    AckEventArgs aea = msg.Args as AckEventArgs;
                    if (aea != null)
                    {
                        aq.ExecuteAckCallback(aea);
                    }
                }
                break;

                case TalipcMessage.MessageType.OtherAck:
                {
                    AckEventArgs aea = msg.Args as AckEventArgs;
                    if (aea != null)
                    {
                        aq.OtherAckCallback(aea);
                    }
                }
                break;


                case TalipcMessage.MessageType.Terminate:
                {
                    if (msg.Args != null)
                    {
                        aq.TerminateCallback(msg.Args);
                    }
                }
                break;

                case TalipcMessage.MessageType.Execute:
                {
                    ExecuteEventArgs dea = msg.Args as ExecuteEventArgs;
                    if (dea != null)
                    {
                        aq.ExecuteCallback(dea);
                    }
                }
                break;
            }
        }

        #endregion

        #region IThreader Members

        /// <summary>
        /// Each Dispatch* method only queues and returns, so the caller never waits for the
        /// callback.
        /// </summary>
        public void DispatchExecuteAck(Object sender, AckEventArgs aea)
        {
            Queue(new Msg(sender, TalipcMessage.MessageType.ExecuteAck, aea));
        }

        public void DispatchOtherAck(Object sender, AckEventArgs aea)
        {
            Queue(new Msg(sender, TalipcMessage.MessageType.OtherAck, aea));
        }

        public void DispatchRequestData(Object sender, DataEventArgs dea)
        {
            // Response
            Queue(new Msg(sender, TalipcMessage.MessageType.Data, dea));
        }

        public void DispatchAdviseData(Object sender, DataEventArgs dea)
        {
            // Not response
            Queue(new Msg(sender, TalipcMessage.MessageType.Data, dea, false));
        }

        public void DispatchTerminate(Object sender, EventArgs ea)
        {
            Queue(new Msg(sender, TalipcMessage.MessageType.Terminate, ea));
        }

        public void DispatchExecute(Object sender, ExecuteEventArgs aea)
        {
            Queue(new Msg(sender, TalipcMessage.MessageType.Execute, aea));
        }

        /// <summary>
        /// Reports the runtime type name, so a subclass shows its own name.
        /// </summary>
        public string Name { get { return GetType().Name; } }

        #endregion

        /// <summary>
        /// Unbounded, so Add never blocks producers; the timer warning is what signals a backlog.
        /// </summary>
        private readonly BlockingCollection<Msg> _queue = new BlockingCollection<Msg>(); 
        private CancellationTokenSource _canceller;
        private Task _listener;
        private Timer _timer;
        private long _numAdded;
        private long _numDispatched;
    }
}

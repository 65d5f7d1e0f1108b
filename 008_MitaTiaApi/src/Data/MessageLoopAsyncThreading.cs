/*
 * Runs queued communication callbacks on the thread that owns a Windows Forms control. The queue
 * and its listener task come from QueuedAsyncThreading, and the only override is Dispatch.
 * Messages still arrive on the background listener, which then hands each one to the control's
 * thread through Control.Invoke or Control.BeginInvoke. The WaitForInvoke flag picks between those
 * two calls for every dispatch and takes effect from the next message.
 */
using System;
using System.Windows.Forms;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Data
{
	/// <summary>
	/// Class to handle communication requests through a message loop.
	/// </summary>
	public class MessageLoopAsyncThreading : QueuedAsyncThreading
	{
        #region Private Data

        /// <summary>
        /// The control whose thread runs every callback. Once it is disposed, messages are dropped
        /// without calling anything.
        /// </summary>
        private readonly Control _form;
        /// <summary>
        /// Defaults to true, so callbacks run synchronously and one at a time unless a caller
        /// switches it off.
        /// </summary>
        private bool _waitForInvoke = true;

        #endregion

        #region Delegates

        /// <summary>
        /// Delegate types matching the AsyncQuery callbacks. Control.Invoke and BeginInvoke take a
        /// Delegate plus an object array, so each callback is first assigned to one of these.
        /// </summary>
        private delegate void AckCallback(AckEventArgs aea);
        private delegate void Callback(EventArgs ea);
        private delegate void DataCallback(DataEventArgs dea);
        private delegate void ExecuteCallback(ExecuteEventArgs dea);

        #endregion

        /// <summary>
        /// Rejects null at construction, since every later dispatch calls into the control.
        /// </summary>
        public MessageLoopAsyncThreading(Control form)
		{
			if (form == null)
			{
				throw new ToolkitArgumentNullException("null parameter passed to MessageLoopAsyncThreading");
			}

			_form = form;
		}

		#region Public Methods

        /// <summary>
        ///  When true, use blocking (Control.Invoke) to invoke callback.  When false, use non-blocking (Control.BeginInvoke).  This
        ///  can make the program more responsive if the callbacks take a long time to complete.  It is recommended that the synchronous
        ///  version be used until it causes a problem.  The asynchronous version may also cause multiple callbacks to be in progress
        ///  at the same time, which may cause some programs to fail.
        /// </summary>
	    public bool WaitForInvoke
	    {
	        get { return _waitForInvoke; }
	        set
	        {
	            _waitForInvoke = value;
                // Each change is logged at Info severity, so the log shows which mode was in
                // effect.
                MessageAppEx.LogSev(Severity.Info, "MessageLoopAsyncThreading: WaitForInvoke={0}", _waitForInvoke);
	        }
	    }

		#endregion

        #region Private Methods

	    /// <summary>
	    /// Runs on the base class's listener task. It drops messages whose sender is not an
	    /// AsyncQuery, and messages that arrive after the control is disposed. Otherwise it checks
	    /// the argument type for the message type and invokes the matching AsyncQuery callback on
	    /// the control's thread. A message with the wrong argument type is ignored.
	    /// </summary>
	    protected override void Dispatch(Msg msg)
        {
            AsyncQuery aq = msg.Sender as AsyncQuery;
            if (aq == null)
            {
                return;
            }

            // Calling into a disposed control would fail, so the message is dropped here. If the
            // control is disposed after this check, the exception reaches the base class's catch
            // and is logged.
            if (_form.IsDisposed)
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
                            // True for replies to a request and false for advise updates. The base
                            // class queues request data with the default of true and advise data
                            // with false.
                            if (msg.Response)
                            {
                                DataCallback cb = aq.RequestDataCallback;
                                object[] args = new object[] { dea };

                                if (_waitForInvoke)
                                {
                                    // Blocks the listener until the callback returns on the
                                    // control's thread, so later messages wait behind it. An
                                    // exception thrown by the callback comes back through Invoke
                                    // and is logged by the base class.
                                    _form.Invoke(cb, args);
                                }
                                else
                                {
                                    // Returns at once and lets the listener move on, so several
                                    // callbacks may be pending on the control's thread together.
                                    _form.BeginInvoke(cb, args);
                                }
                            }
                            else
                            {
                                DataCallback cb = aq.AdviseDataCallback;
                                object[] args = new object[] { dea };

                                if (_waitForInvoke)
                                {
                                    _form.Invoke(cb, args);
                                }
                                else
                                {
                                    _form.BeginInvoke(cb, args);
                                }
                            }
                        }
                    }
                    break;

                // Execute acknowledgements and other acknowledgements both carry AckEventArgs but
                // go to separate callbacks.
                case TalipcMessage.MessageType.ExecuteAck:
                    {
                        AckEventArgs aea = msg.Args as AckEventArgs;
                        if (aea != null)
                        {
                            AckCallback cb = aq.ExecuteAckCallback;
                            object[] args = new object[] { aea };

                            if (_waitForInvoke)
                            {
                                _form.Invoke(cb, args);
                            }
                            else
                            {
                                _form.BeginInvoke(cb, args);
                            }
                        }
                    }
                    break;

                case TalipcMessage.MessageType.OtherAck:
                    {
                        AckEventArgs aea = msg.Args as AckEventArgs;
                        if (aea != null)
                        {
                            AckCallback cb = aq.OtherAckCallback;
                            object[] args = new object[] { aea };

                            if (_waitForInvoke)
                            {
                                _form.Invoke(cb, args);
                            }
                            else
                            {
                                _form.BeginInvoke(cb, args);
                            }
                        }
                    }
                    break;

                // Terminate carries plain EventArgs, so the only check before calling
                // TerminateCallback is for null.
                case TalipcMessage.MessageType.Terminate:
                    {
                        if (msg.Args != null)
                        {
                            Callback cb = aq.TerminateCallback;
                            object[] args = new object[] { msg.Args };

                            if (_waitForInvoke)
                            {
                                _form.Invoke(cb, args);
                            }
                            else
                            {
                                _form.BeginInvoke(cb, args);
                            }
                        }
                    }
                    break;

                case TalipcMessage.MessageType.Execute:
                    {
                        ExecuteEventArgs dea = msg.Args as ExecuteEventArgs;
                        if (dea != null)
                        {
                            ExecuteCallback cb = aq.ExecuteCallback;
                            object[] args = new object[] { dea };

                            if (_waitForInvoke)
                            {
                                _form.Invoke(cb, args);
                            }
                            else
                            {
                                _form.BeginInvoke(cb, args);
                            }
                        }
                    }
                    break;
            }
        }

		#endregion
    }
}

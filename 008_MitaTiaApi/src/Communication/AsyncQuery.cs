using MitaTia.Api.Data;
using System;
using System.Collections.Generic;
using MitaTia.Api.Exceptions;
using MitaTia.Api.Application;
using System.Linq;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// Base class for all asynchronous queries.
    /// </summary>
    public class AsyncQuery : Query
    {
        /// <summary>
        /// Construct a asynchronous query.
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="machine"></param>
        /// <param name="service"></param>
        /// <param name="topic"></param>
        /// <param name="threadModel"></param>
        public AsyncQuery(Protocol protocol, string machine, string service, string topic, IAsyncThreading threadModel = null)
            : base(protocol, machine, service, topic)
        {
            // A null thread model falls back to a queued one, so every dispatch in _ReceiveMessage
            // and TerminateNotify always has a target.
            if (threadModel == null)
            {
                threadModel = new QueuedAsyncThreading();
            }
            m_threadModel = threadModel;
        }

        #region Async callbacks

        /// <summary>
        /// Ack handler delegate.
        /// </summary>
        /// <param name="sender">object raising the event.</param>
        /// <param name="e">event arguments raised.</param>
        public delegate void AckHandler(object sender, AckEventArgs e);
        /// <summary>
        /// Data handler delegate.
        /// </summary>
        /// <param name="sender">object raising the event.</param>
        /// <param name="e">event arguments raised.</param>
        public delegate void DataHandler(object sender, DataEventArgs e);
        /// <summary>
        /// Execute handler delegate.
        /// </summary>
        /// <param name="sender">object raising the event.</param>
        /// <param name="e">event arguments raised.</param>
        public delegate void ExecuteHandler(object sender, ExecuteEventArgs e);
        /// <summary>
        /// Termination handler delegate.
        /// </summary>
        /// <param name="sender">object raising the event.</param>
        /// <param name="e">event arguments raised.</param>
        public delegate void TerminateHandler(object sender, EventArgs e);

        /// <summary>Occurs asynchronously when an execute acknowledgement is received.</summary>
        public event AckHandler OnExecuteAck;
        /// <summary>Occurs asynchronously when an execute is received.</summary>
        public event ExecuteHandler OnExecute;
        /// <summary>Occurs asynchronously when an other acknowledgement is received.</summary>
        public event AckHandler OnOtherAck;
        /// <summary>Occurs asynchronously when a data request is returned.</summary>
        public event DataHandler OnRequestData;
        /// <summary>Occurs asynchronously when advised data is received.</summary>
        public event DataHandler OnAdviseData;
        /// <summary>Occurs asynchronously when the query is terminated.</summary>
        public event TerminateHandler OnTerminate;

        /// <summary>
        /// The execute ack callback.
        /// </summary>
        /// <param name="aea">ack event args.</param>
        /// <seealso cref="AsyncQuery.AckHandler" />
        public virtual void ExecuteAckCallback(AckEventArgs aea)
        {
            // Handler exceptions are logged at Warning and swallowed, so a faulty subscriber
            // cannot break the dispatch thread that invokes this callback. The other callbacks
            // follow the same pattern.
            try
            {
                if(OnExecuteAck != null)
                {
                    OnExecuteAck(this, aea);
                }
            }
            catch (Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "ExecuteAck event handler threw managed exception ({0})", ex.ToString());
            }
        }
        /// <summary>
        /// The non-execute ack callback.
        /// </summary>
        /// <param name="aea">ack event args.</param>
        /// <seealso cref="AsyncQuery.AckHandler"/>
        public virtual void OtherAckCallback(AckEventArgs aea)
        {
            try
            {
                if(OnOtherAck != null)
                {
                    OnOtherAck(this, aea);
                }
            }
            catch (Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "OtherAck event handler threw managed exception ({0})", ex.ToString());
            }
        }
        /// <summary>
        /// Data callback.
        /// </summary>
        /// <param name="dea">data event args.</param>
        /// <seealso cref="AsyncQuery.DataHandler" />
        public virtual void RequestDataCallback(DataEventArgs dea)
        {
            try
            {
                if (OnRequestData != null)
                {
                    OnRequestData(this, dea);
                }
            }
            catch (Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "RequestData event handler threw managed exception ({0})", ex.ToString());
            }
        }
        /// <summary>
        /// The advise callback.
        /// </summary>
        /// <param name="dea">data event args.</param>
        /// <seealso cref="AsyncQuery.DataHandler" />
        public virtual void AdviseDataCallback(DataEventArgs dea)
        {
            try
            {
                if (OnAdviseData != null)
                {
                    OnAdviseData(this, dea);
                }
            }
            catch (Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "AdviseData event handler threw managed exception ({0})", ex.ToString());
            }
        }
        /// <summary>
        /// The query termination callback.
        /// </summary>
        /// <param name="ea">event args.</param>
        /// <seealso cref="AsyncQuery.TerminateHandler" />
        public virtual void TerminateCallback(EventArgs ea)
        {
            try
            {
                if(OnTerminate != null)
                {
                    OnTerminate(this, ea);
                }
            }
            catch(Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "Terminate event handler threw managed exception ({0})", ex.ToString());
            }
        }
        /// <summary>
        /// The query execute callback.
        /// </summary>
        /// <param name="ea">event args.</param>
        /// <seealso cref="AsyncQuery.ExecuteHandler" />
        public virtual void ExecuteCallback(ExecuteEventArgs ea)
        {
            try
            {
                if (OnExecute != null)
                {
                    OnExecute(this, ea);
                }
            }
            catch(Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "Execute event handler threw managed exception ({0})", ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Executes an execute string. Results sent through callbacks.
        /// </summary>
        /// <param name="execute">execute string to execute.</param>
        /// <exception cref="ToolkitArgumentNullException">thrown for passing null in.</exception>
        public void Execute(string execute)
        {
            // Null is rejected before anything is sent. AsyncQueryEx.ExecuteEx relies on this
            // throw to fail its pending task straight away.
            if (execute == null)
                throw new ToolkitArgumentNullException("null argument passed to AsyncQuery.Execute");

            // If the send fails, a local ack is raised with status 6. It has no 32768 bit, so
            // AsyncQueryEx treats it as a failure. Unlike the ack paths in _ReceiveMessage, this
            // raises OnExecuteAck synchronously on the caller's thread, not through the thread
            // model.
            if (!SendExecute(execute))
            {
                if (OnExecuteAck != null)
                {
                    OnExecuteAck(this, new AckEventArgs(execute, 6));
                }
            }
        }

        public void ExecuteAck(uint status, string execute)
        {
            if (execute == null)
                throw new ToolkitArgumentNullException("null argument passed to AsyncQuery.ExecuteAck");

            SendExecuteAck(status, execute);
        }

        /// <summary>
        /// Advise data for item and format. This will enroll for data in the engine.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="format"></param>
        /// <exception cref="ToolkitArgumentNullException">thrown for null arguments</exception>
        public void Advise(string item, string format)
        {
            if (item == null || format == null)
                throw new ToolkitArgumentNullException("nullptr argument passed to AsyncQuery.Advise");

            // Status 2 marks an advise ack. It is the same kind value that
            // AsyncQueryEx.OnOtherAckHandler decodes from the low 15 bits. Like the other local
            // acks here, it is raised directly on the caller's thread.
            if (!SendAdvise(item, format))
            {
                if (OnOtherAck != null)
                {
                    OnOtherAck(this, new AckEventArgs(item, 2));
                }
            }
        }
        /// <summary>
        /// Advises data for item and format. This is kept up-to-date in the advise callback.
        /// </summary>
        /// <param name="item">item to request. ie: BATS.MSFT.LEVEL2.BIDS</param>
        /// <param name="format"></param>
        public void Advise(string item, DataFormat format = DataFormat.Binary)
        {
            Advise(item, DataFormatUtils.ToString(format));
        }
        /// <summary>
        /// Advise data for the TQL statement. This is kept up-to-date in the advise callback.
        /// </summary>
        /// <param name="tql">tql statement<see cref="TqlStatement"/></param>
        public void Advise(TqlStatement tql)
        {
            // The statement supplies both the item and its format, so null checks come from the
            // string overload.
            Advise(tql.Item, tql.Format);
        }

        /// <summary>
        /// End advising data for format and item.
        /// </summary>
        /// <param name="item">item to cancel advise for. ie: BATS.MSFT.LEVEL2.BIDS</param>
        /// <param name="format"></param>
        public void Unadvise(string item, string format)
        {
            if (item == null || format == null)
                throw new ToolkitArgumentNullException("nullptr argument passed to AsyncQuery.Unadvise");

            // Status 4 marks an unadvise ack. AsyncQueryEx.OnOtherAckHandler has no branch for
            // kind 4, so this ack always reaches OnOtherAck subscribers.
            if (!SendUnadvise(item, format))
            {
                if (OnOtherAck != null)
                {
                    OnOtherAck(this, new AckEventArgs(item, 4));
                }
            }
        }
        /// <summary>
        /// End advising data for format and item.
        /// </summary>
        /// <param name="item">item to cancel advise for. ie: BATS.MSFT.LEVEL2.BIDS</param>
        /// <param name="format"></param>
        public void Unadvise(string item, DataFormat format = DataFormat.Binary)
        {
            SendUnadvise(item, DataFormatUtils.ToString(format));
        }

        /// <summary>
        /// Request data for format and item. Results sent through callbacks.
        /// </summary>
        /// <param name="item">item to request. ie: BATS.MSFT.LEVEL2.BIDS</param>
        /// <param name="format"></param>
        /// <exception cref="ToolkitArgumentNullException">thrown for null arguments<see cref="ToolkitArgumentNullException"/></exception>
        public void Request(string item, string format)
        {
            if (item == null || format == null)
                throw new ToolkitArgumentNullException("nullptr argument passed to AsyncQuery.Request");

            // Status 1 marks a request ack. An error-free request ack fails the pending RequestEx
            // task in AsyncQueryEx.
            if (!SendRequest(item, format, false))
            {
                if (OnOtherAck != null)
                {
                    OnOtherAck(this, new AckEventArgs(item, 1));
                }
            }
        }
        /// <summary>
        /// Request data for format and item. Results sent through callbacks.
        /// </summary>
        /// <param name="item">item to request. ie: BATS.MSFT.LEVEL2.BIDS</param>
        /// <param name="format"></param>
        /// <param name="usePaged"></param>
        public void Request(string item, DataFormat format = DataFormat.Binary, bool usePaged = false)
        {
            // This overload passes usePaged through. Paged replies arrive as several data
            // messages, and DataEventArgs carries the NotLastPage flag from each one.
            if (!SendRequest(item, DataFormatUtils.ToString(format), usePaged))
            {
                if (OnOtherAck != null)
                {
                    OnOtherAck(this, new AckEventArgs(item, 1));
                }
            }
        }
        /// <summary>
        /// Requests data for the TQL statement. Results sent through callbacks.
        /// </summary>
        /// <param name="tql">tql statement<see cref="TqlStatement"/></param>
        public void Request(TqlStatement tql)
        {
            Request(tql.Item, tql.Format);
        }

        /// <summary>
        /// Rebuilds every row with a single OMS_CLIENT_TYPE field set to 3. Any existing field with
        /// that ID is dropped first, so a row never holds two copies. The result is re-encoded to
        /// binary. An empty block yields an empty block.
        /// </summary>
        private RawData AddOmsClientType(RawData data)
        {
            // Convert the data to DataBlock form and then only add the OmsClientType
            IDataBlock dataBlock = data.GetDataAsBlock();
            Row[] rows = new Row[dataBlock.Count];
            FieldInformation fi = FieldInformation.GetFieldInformation("OMS_CLIENT_TYPE");
            for (int i = 0; i < dataBlock.Count; ++i)
            {
                // Preserve all existing fields except the client type
                List<Field> fields = dataBlock[i].Where(fld => fld.FieldInfo.ID != fi.ID).Cast<Field>().ToList();

                // Add the client type field.
                fields.Add(new Field(fi, FieldType.IntScalar, 3));
                rows[i] = new Row(fields.ToArray());
            }
            DataBlock newRaw = new DataBlock(rows);
            return newRaw.ConvertToBinary();
        }

        public void Poke(string item, RawData data)
        {
            if (item == null || data == null)
                throw new ToolkitArgumentNullException("nullptr argument passed to AsyncQuery.Poke");

            // The prefix match ignores case, so "orders;X" and "ORDERS;X" both get the client type
            // added. The item itself is sent unchanged.
            if (item.ToUpper().StartsWith("ORDERS;"))
            {
                data = AddOmsClientType(data);
            }

            // The byte count is narrowed to int for the send call.
            if (!SendPoke(item, data.FormatString, data.GetBinaryData(), (int)data.ByteCount))
            {
                if (OnOtherAck != null)
                {
                    // Status 5 marks a poke ack. AsyncQueryEx matches kind 5 to its pending PokeEx
                    // task.
                    OnOtherAck(this, new AckEventArgs(item, 5));
                }
            }
        }

        #region Implementation (Not for general use)

        /// <summary>
        /// Each message is turned into event args and handed to the thread model, not raised here.
        /// The thread model decides which thread runs the public callbacks.
        /// </summary>
        internal override void _ReceiveMessage(TalipcMessage pMessage)
        {
            // Receive the callback message and pass it on to the correct event
            // through the thread model.
            TalipcMessage.MessageType mtype = pMessage.GetMsgType();
            switch (mtype)
            {
                case TalipcMessage.MessageType.Data:
                    {
                        DataMessage m = (DataMessage)pMessage;
                        RawData data = new RawData(m.Data, DataFormatUtils.FromString(m.Format));
                        DataEventArgs dea = new DataEventArgs(m.Item, m.Format, data, m.NotLastPage);
                        // The Response flag separates a one-shot request reply from an advise
                        // update for the same item. The two are routed to different callbacks.
                        if (m.Response)
                        {
                            m_threadModel.DispatchRequestData(this, dea);
                        }
                        else
                        {
                            m_threadModel.DispatchAdviseData(this, dea);
                        }
                    }
                    break;
                case TalipcMessage.MessageType.ExecuteAck:
                    {
                        ExecuteAckMessage m = (ExecuteAckMessage)pMessage;
                        AckEventArgs aea = new AckEventArgs(m.Execute, m.Status);
                        m_threadModel.DispatchExecuteAck(this, aea);
                    }
                    break;

                case TalipcMessage.MessageType.Execute:
                    {
                        ExecuteEventArgs eea = new ExecuteEventArgs(((ExecuteMessage)pMessage).Command);
                        m_threadModel.DispatchExecute(this, eea);
                    }
                    break;

                // InitAck is accepted without any dispatch.
                case TalipcMessage.MessageType.InitAck:
                    // not used.
                    break;
                case TalipcMessage.MessageType.OtherAck:
                    {
                        OtherAckMessage m = (OtherAckMessage)pMessage;
                        AckEventArgs aea = new AckEventArgs(m.Item, m.Status);
                        m_threadModel.DispatchOtherAck(this, aea);
                    }
                    break;
                // Unknown message types are logged and dropped rather than thrown, so receiving
                // carries on.
                default:
                    MessageAppEx.LogSev(Severity.Warning, "AsyncQuery received unknown talipc message type {0}!", mtype);
                    break;
            }
        }

        /// <summary>
        /// Terminate is dispatched only when _ClientTerm() returns false.
        /// </summary>
        protected override void TerminateNotify()
        {
            if (!_ClientTerm())
            {
                EventArgs eea = new EventArgs();
                m_threadModel.DispatchTerminate(this, eea);
            }
        }

        #endregion

        private IAsyncThreading m_threadModel;
    }
}

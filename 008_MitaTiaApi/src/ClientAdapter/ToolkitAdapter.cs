/*
 * Connects the native adapter's callbacks to the toolkit's message pipeline. Each incoming
 * callback is traced through the protocol's tracer, wrapped in a message object and handed to
 * ServerConnection when one is set. The constructor also creates a Tracker for this adapter and
 * points MimedorCA80's static connection-info callback at this instance. _connected follows the
 * init acknowledgement and is cleared by MaybeSendTerminate, which sends a native terminate at
 * most once per successful init. Dispose releases the tracker, detaches the connection, frees the
 * native handle and sets _disposed, after which every callback except OnConnectionInfo returns
 * without acting.
 */
using System;
using System.Runtime.InteropServices;
using MitaTia.Api.ClientAdapter.Native;
using MitaTia.Api.Communication;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.ClientAdapter {
    internal class ToolkitAdapter : ClientAdapter.Native.ClientAdapter, IDisposable {
        /// <summary>
        /// Returns 0 once Dispose has released the tracker; every trace and log line from this
        /// adapter is tagged with this value.
        /// </summary>
        public long TrackerId { get { return _tracker == null ? 0 : _tracker.ID; } }

        public ToolkitAdapter(ClientAdapterProtocol protocol, string user, string domain, string machine, string service, string topic, int mode, ClientAdapterConnection conn)
            : base(user, domain, machine, service, topic, (CaConnect) (uint) mode, conn.PermBlocks) {
            _tracker = new Application.Tracker(this);
            _protocol = protocol;

            // This is a static slot on MimedorCA80, so the most recently constructed adapter receives
            // connection info for all of them.
            MimedorCA80.OnConnectionInfoCallback = new MimedorCA80.DFNConnectionInfoCallback(OnConnectionInfo);
        }

        /// <summary>
        /// Target of Dispatch. While it is null, incoming messages are still traced but are
        /// dropped.
        /// </summary>
        public ClientAdapterConnection ServerConnection { get; set; }

        public bool Connected { get { return _connected; } }

        //
        // Private
        //
        void Dispatch(TalipcMessage msg) {
            if(ServerConnection != null)
                ServerConnection.Dispatch(msg);
        }

        #region Callback functions
        public override void OnExecAck(string item, bool status) {
            try {
                // Every callback follows the same pattern: return if disposed, trace, then
                // dispatch. The catch logs any exception as critical, so it does not propagate to
                // whoever invoked the callback.
                if(_disposed)
                    return;
                // A true status is reported as 32768 and a false one as 0, both in the trace and
                // in the ExecuteAckMessage.
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.ExecuteAck, TraceMessage.MessageDir.Incoming, null, null, null, item, null, status ? 32768 : 0);
                Dispatch(new ExecuteAckMessage(status ? 32768 : 0, item));
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnExecAck");
                MessageAppEx.LogException(e);
            }
        }

        public override void OnInitAck(bool status) {
            try {
                if(_disposed)
                    return;
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.InitAck, TraceMessage.MessageDir.Incoming, null, null, null, null, null, status ? 1 : 0);
                // This is the only place that sets _connected to true, and MaybeSendTerminate
                // reads it to decide whether an outgoing terminate is needed.
                _connected = status;
                Dispatch(new InitAckMessage(status));
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnInitAck");
                MessageAppEx.LogException(e);
            }
        }

        public override void OnOtherAck(string item, bool status) {
            try {
                if(_disposed)
                    return;
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.OtherAck, TraceMessage.MessageDir.Incoming, null, null, null, item, null, status ? 32768 : 0);
                Dispatch(new OtherAckMessage(status ? 32768 : 0, item));
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnOtherAck");
                MessageAppEx.LogException(e);
            }
        }

        public override void OnResponse(string item, string format, byte[] data, bool notLastPage) {
            try {
                if(_disposed)
                    return;
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.RequestData, TraceMessage.MessageDir.Incoming, null, null, null, item, format, null, data);
                // Responses pass true as the first DataMessage argument, while updates pass false.
                // notLastPage is passed through unchanged, and data.Length becomes the message
                // length.
                Dispatch(new DataMessage(true, item, format, data, (uint) data.Length, notLastPage));
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnResponse");
                MessageAppEx.LogException(e);
            }
        }

        public override void OnExecute(string command) {
            try {
                if(_disposed)
                    return;
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Execute, TraceMessage.MessageDir.Incoming, null, null, null, command);
                Dispatch(new ExecuteMessage(command));
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnExecute");
                MessageAppEx.LogException(e);
            }
        }

        public override void OnTerminate(uint reason) {
            try {
                if(_disposed)
                    return;
                MessageAppEx.LogSev(Severity.Info, "Received MimedorCA Terminate [Object/{0}]", TrackerId);
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Terminate, TraceMessage.MessageDir.Incoming, null, null, null, null, null, (int)reason);
                // Sends an outgoing terminate only if the init ack reported success. Because that
                // call clears _connected first, a second terminate callback only traces and
                // dispatches.
                MaybeSendTerminate();
                Dispatch(new TerminateMessage());
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnTerminate");
                MessageAppEx.LogException(e);
            }
        }

        public override void OnUpdate(string item, string format, byte[] data) {
            try {
                if(_disposed)
                    return;
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.AdviseData, TraceMessage.MessageDir.Incoming, null, null, null, item, format, null, data);
                // Updates are never paged, so the final argument is always false.
                Dispatch(new DataMessage(false, item, format, data, (uint) data.Length, false));
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnUpdate");
                MessageAppEx.LogException(e);
            }
        }

        /// <summary>
        /// Unlike the other callbacks, this one does not check _disposed.
        /// </summary>
        public void OnConnectionInfo(string szItem, IntPtr pData, uint dwLength) {
            try {
                // Copies dwLength bytes out of native memory before parsing; a dwLength of 0 gives
                // an empty array.
                byte[] tmp = new byte[dwLength];
                Marshal.Copy(pData, tmp, 0, (int)dwLength);

                // Only the CONNECTION item, matched case-insensitively, is parsed. In each row,
                // the first field with ID 9201 sets ToolkitApp._serverCon to whether its integer
                // is nonzero, so 2 gives true and 0 gives false. The break ends only that row, so
                // a later row can overwrite the value.
                if(string.Compare(szItem, "CONNECTION", true) == 0) {
                    var rawData = new RawData(tmp, DataFormat.Unknown);
                    foreach(IRow row in rawData.GetDataAsBlock()) {
                        foreach(IField f in row) {
                            if(f.FieldInfo.ID == 9201) {
                                ToolkitApp._serverCon = (Convert.ToBoolean(f.IntValue));
                                break;
                            }
                        }
                    }
                }
            } catch(Exception e) {
                MessageAppEx.LogSev(Severity.Critical, "INTERNAL ERROR: EXCEPTION IN ToolkitAdapter.OnUpdate");
                MessageAppEx.LogException(e);
            }
        }
        #endregion

        /// <summary>
        /// _connected is cleared before Terminate(0), so a repeated call returns at once. If
        /// Startup has not run, Terminate returns false without a native call, but _connected stays
        /// false either way.
        /// </summary>
        public void MaybeSendTerminate() {
            if(_connected) {
                _connected = false;
                _protocol.Tracer.Trace(TrackerId, TraceMessage.MessageType.Terminate, TraceMessage.MessageDir.Outgoing);
                MessageAppEx.LogSev(Severity.Info, "Sending MimedorCA Terminate [Object/{0}]", TrackerId);
                this.Terminate(0);
            }
        }

        // IDisposable
        public void Dispose() {
            // The tracker is released and ServerConnection cleared before base.Dispose frees the
            // native handle. _disposed is set only after the handle has been freed.
            if(_tracker != null) {
                _tracker.Dispose();
                _tracker = null;
            }
            ServerConnection = null;
            base.Dispose();
            _disposed = true;
        }

        // Private Members
        ClientAdapterProtocol _protocol;
        Tracker _tracker;
        bool _disposed;
        bool _connected;
    }
}

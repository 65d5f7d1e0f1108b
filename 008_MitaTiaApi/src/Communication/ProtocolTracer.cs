/*
 * Defines where traced protocol messages go: subclasses implement the single-message Trace, and
 * the default sink hands each message to MessageAppEx for the application log.
 */
using System;

namespace MitaTia.Api.Communication
{
    public abstract class IProtocolTracer
    {
        internal abstract void Trace(TraceMessage message);
        internal virtual void Trace(Int64 objectId, TraceMessage.MessageType type, TraceMessage.MessageDir dir, string machine = null, string service = null, string topic = null, string item = null, string format = null, Int32? result = null, byte[] data = null, bool? bNotLastPage = null)
        {
            // Wraps data bytes as binary RawData; null data stays null, so no DATA line is
            // printed.
            Trace(new TraceMessage(objectId, type, dir, machine, service, topic, item, format, result, data == null ? null : new Data.RawData(data, Data.DataFormat.Binary), bNotLastPage));
        }
    }

    internal class ProtocolTraceToTrace : IProtocolTracer
    {
        internal override void Trace(TraceMessage message)
        {
            Application.MessageAppEx.LogProtocolMessage(message);
        }
    }
}

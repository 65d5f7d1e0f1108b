/*
 * Records one traced protocol event, incoming or outgoing, with whichever TSIP fields apply, and
 * formats it as text lines for the log. Callers pass null for fields that do not fit a message
 * type, and PrettyPrint leaves those fields out. For example, an outgoing Request for item X in
 * format F yields three lines: "Outgoing: Request", then ITEM X, then FORMAT F.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MitaTia.Api.Data;
using MitaTia.Api.Application;

namespace MitaTia.Api.Communication
{
    internal class TraceMessage
    {
        public enum MessageType
        {
            Init,
            InitAck,
            Execute,
            ExecuteAck,
            OtherAck,
            Request,
            RequestData,
            Advise,
            Unadvise,
            AdviseData,
            Poke,
            Terminate
        }

        public enum MessageDir
        {
            Incoming,
            Outgoing
        }

        public TraceMessage.MessageType m_type;
        public MessageDir m_dir;
        public string m_machine;
        public string m_service;
        public string m_topic;
        public string m_item;
        public string m_format;
        public Int32? m_result;
        public RawData m_data;
        public Int64 m_objectId;
        /// <summary>
        /// Both m_objectId and m_notLastPage are stored here, but PrettyPrint prints neither of
        /// them.
        /// </summary>
        public bool? m_notLastPage;

        public TraceMessage(Int64 objectId, MessageType type, MessageDir dir, string machine, string service, string topic, string item, string format, Int32? result, RawData data, Boolean? bNotLastPage)
        {
            this.m_objectId = objectId;
            this.m_type = type;
            this.m_dir = dir;
            this.m_machine = machine;
            this.m_service = service;
            this.m_topic = topic;
            this.m_item = item;
            this.m_format = format;
            this.m_result = result;
            this.m_data = data;
            this.m_notLastPage = bNotLastPage;
        }

        /// <summary>
        /// Each label is padded to ten characters before its colon, so the values line up in a
        /// column; the first line always shows the direction and the type.
        /// </summary>
        public string[] PrettyPrint(bool showFullData)
        {
            List<string> lines = new List<string>();
            lines.Add(string.Format("{0}: {1}",m_dir,m_type));
            if(m_machine != null)
                lines.Add(string.Format("   MACHINE: {0}",m_machine));
            if(m_service != null)
                lines.Add(string.Format("   SERVICE: {0}",m_service));
            if(m_topic != null)
                lines.Add(string.Format("     TOPIC: {0}",m_topic));
            if(m_item != null)
                lines.Add(string.Format("      ITEM: {0}",m_item));
            if(m_format != null)
                lines.Add(string.Format("    FORMAT: {0}",m_format));
            // Result is nullable, so a zero status still prints; only an absent result is skipped.
            if(m_result != null)
                lines.Add(string.Format("    RESULT: {0}",m_result));
            if(m_data != null)
                lines.Add(string.Format("      DATA: {0} bytes", m_data.GetBinaryData().Length));
            return lines.ToArray();
        }

    }
}

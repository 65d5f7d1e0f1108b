/*
 * Bundles one protocol data block with its severity, its traffic kind and its item name; the
 * constructor sets all four, and the private setters keep them fixed for every reader afterwards.
 */
using System;

using MitaTia.Api.Data;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// A data block carried by a protocol message, as raised by MessageAppEx.OnData.
    /// </summary>
    public class LogDataEventArgs : EventArgs
    {
        public enum DataType
        {
            RequestData,
            AdviseData,
            ExecutionRequest,
        }

        /// <summary>
        /// No argument is checked here, so item and data may arrive as null.
        /// </summary>
        public LogDataEventArgs(Severity sev, DataType type, string item, IDataBlock data)
        {
            Severity = sev;
            Type = type;
            Item = item;
            Data = data;
        }

        public Severity Severity { get; private set; }

        public DataType Type { get; private set; }

        public string Item { get; private set; }

        public IDataBlock Data { get; private set; }
    }
}

using MitaTia.Api.Data;
using System;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// ClientAdvise represents a (form,item) pair from a remote client. While these can be
    /// compared, creating two objects with the same data will have different hash codes.
    /// </summary>
    /// <remarks>
    /// <para>
    /// ClientAdvise is a representation of data that must be provided to a client for an item.
    /// Sending data on a client advise will emit it back to the client.
    /// Once the OnUnadvise event is received the client advise is gone.
    /// </para> 
    /// </remarks>
    public class ClientAdvise
    {
        /// <summary>
        /// Raised through Unadvise() when the advise store drops this advise.
        /// </summary>
        public delegate void UnadviseHandler(object sender, UnadviseEventArgs ea);

        /// <summary>
        /// Construct a structure that represents a client advise.
        /// </summary>
        /// <param name="client">the client connection making the advise.</param>
        /// <param name="item">item requested</param>
        /// <param name="format">item's format</param>
        /// <remarks>
        /// Once constructed, the type of advise cannot be changed.
        /// </remarks>
        public ClientAdvise(ClientConnection client, string item, DataFormat format)
        {
            m_client = client;
            m_item = item;
            m_format = format;
            // Each instance takes the next id from a process-wide counter. That id alone drives
            // equality and hashing, so two advises with the same client, item and format are still
            // unequal.
            m_id = s_nextId;
            s_nextId++;
        }

        /// <summary>
        /// Item name as provided by the client.
        /// </summary>
        public string Item
        {
            get { return m_item; }
        }
        /// <summary>
        /// Advise format this was built with.
        /// <see cref="DataFormat"/>
        /// </summary>
        public DataFormat Format
        {
            get { return m_format; }
        }
        /// <summary>
        /// Client connection this structure applies to.
        /// <see cref="ClientConnection"/>
        /// </summary>
        public ClientConnection Client
        {
            get { return m_client; }
        }

        /// <summary>
        /// Notification when the client asynchronously unadvises.
        /// <see cref="UnadviseHandler"/>
        /// <see cref="UnadviseEventArgs"/>
        /// </summary>
        public event UnadviseHandler OnUnadvise;

        /// <summary>
        /// Deprecated. Use UnadviseAck.
        /// Send advise ack to client.
        /// </summary>
        /// <param name="status">response code</param>
        [Obsolete]
        public void Ack(ushort status)
        {
            m_client._AdviseAck(status, m_item, m_format);
        }

        /// <summary>
        /// Send advise ack to client.
        /// </summary>
        /// <param name="status">response code</param>
        public void UnadviseAck(ushort status)
        {
            // This sends the same ack as the obsolete Ack. The status is passed through unchanged.
            m_client._AdviseAck(status, m_item, m_format);
        }

        /// <summary>
        /// Send data to the remote client connection.
        /// <see cref="RawData"/>
        /// </summary>
        /// <param name="data">data to send</param>
        public void SendData(RawData data)
        {
            // Data goes out under the item name only; the format is not passed.
            m_client._AdviseData(data, m_item);
        }

        /// <summary>
        /// Identity is the construction id, not the client, item or format.
        /// </summary>
        public override bool Equals(object o)
        {
            ClientAdvise other = (o as ClientAdvise);
            return (other != null) && (other.m_id == this.m_id);
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        #region Implementation (Not for general use)

        static ClientAdvise()
        {
            s_nextId = 0;
        }

        internal void Unadvise()
        {
            if (OnUnadvise != null)
                OnUnadvise(this, new UnadviseEventArgs(this));
        }

        private string m_item;
        private DataFormat m_format;
        private ClientConnection m_client;

        private static int s_nextId;
        private int m_id;

        #endregion
        /// <summary>
        /// Arbitrary tag the service application can use to track advises.
        /// </summary>
        public object Tag { get; set; }
    }
}

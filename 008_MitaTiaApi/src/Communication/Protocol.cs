using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// Represents a communication protocol for MitaTia.  The ClientAdapterProtocol is the only one supported as of V2.  TALIPC is no
    /// longer supported.
    /// </summary>
    public abstract class Protocol
    {
        /// <summary>
        /// This method is called by the ToolkitApp when it is first created.  It should be used to perform any operations necessary to initialize/startup the protocol.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// This method is called by the ToolkitApp when it is Disposed.  It should be used to perform any cleanup/shutdown necessary by the protocol.
        /// </summary>
        public abstract void Cleanup();

        /// <summary>
        /// Creates a connection object given the TSIP components of the connection.
        /// </summary>
        /// <param name="machine">the machine to connect to (not necessarily the same as the machine that the Toolkit is running on)</param>
        /// <param name="service">the service to connect with</param>
        /// <param name="topic">the topic to use</param>
        /// <returns>a Connection object</returns>
       public abstract Connection CreateConnection(string machine, string service, string topic);
    }
}

using System.Linq;

using Microsoft.Win32;

using MitaTia.Api.ClientAdapter.Native;
using MitaTia.Api.Communication;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.ClientAdapter
{
    /// <summary>
    /// Represents the entry point for all applications that wish to use the Client Adapter protocol with the .NET toolkit.
    /// </summary>
    public class ClientAdapterToolkitApp : ToolkitApp
    {
        /// <summary>
        /// Created in the constructors and shut down and set to null in Dispose.
        /// </summary>
        private ClientAdapterProtocol _prot;

        /// <summary>
        /// Instantiates an instance of this class and creates a new instance of ClientAdapterProtocol for its connections.
        /// </summary>
        public ClientAdapterToolkitApp()
            : base()
        {
            // The ClientAdapterProtocol constructor throws ToolkitPermsException when CA is not
            // permissioned, so this app cannot be built without that permission.
            _prot = new ClientAdapterProtocol(this);
        }

        public ClientAdapterToolkitApp(string username, string domain, string password) : base (username, domain, password)
        {
            _prot = new ClientAdapterProtocol(this);
        }

        internal override Connection GetConnection(string machine, string service, string topic)
        {
            return _prot.CreateConnection(machine, service, topic);
        }

        internal Connection GetConnectionWithMode(string machine, string service, string topic, ClientAdapterConnection.Mode mode)
        {
            return _prot.CreateConnectionWithMode(machine, service, topic, mode);
        }

        internal Connection GetConnectionForUser(string machine, string service, string topic, string user, string domain) 
        {
            return _prot.CreateConnectionForUser(machine, service, topic, user, domain);
        }

        /// <summary>
        /// Retrieves an instance of an AsyncQuery.
        /// </summary>
        /// <param name="machine">the machine to use for this query, overriding the value, if any, set via app.config/YPERMS.INI</param>
        /// <param name="service">the service to use for this query, overriding the value, if any, set via app.config/YPERMS.INI</param>
        /// <param name="topic">the topic to use for this query, overriding the value, if any, set via app.config/YPERMS.INI</param>
        /// <param name="threadModel">the thread/threading model for this query, determining the thread the parent of the query should receive its event from and whether or not data should be buffered.</param>
        /// <returns></returns>
        public override MitaTia.Api.Communication.AsyncQuery GetAsyncQuery(string machine, string service, string topic, MitaTia.Api.Data.IAsyncThreading threadModel = null) {
            // The query creates its connection from the protocol directly, not through
            // GetConnection.
            return new MitaTia.Api.Communication.AsyncQuery(_prot, machine, service, topic, threadModel);
        }

        protected override void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            if (disposing)
            {
                if (_prot != null)
                {
                    // Forces the native shutdown before the base class disposes.
                    _prot.Cleanup(true);
                    _prot = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}

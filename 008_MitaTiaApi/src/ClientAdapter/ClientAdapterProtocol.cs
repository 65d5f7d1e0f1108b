using MitaTia.Api.ClientAdapter.Native;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;
using Microsoft.Win32;

namespace MitaTia.Api.ClientAdapter
{
	/// <summary>
	/// NB:  The client adapter protocol is created with sane defaults for each of its properties.  They do not need to be set for this protocol to work properly.
	/// </summary>
	public class ClientAdapterProtocol : Protocol
	{
		/// <summary>
		/// Guards against a repeated native Startup or Shutdown call.
		/// </summary>
		bool _initialized;
		IProtocolTracer _trace = new ProtocolTraceToTrace();

		/// <summary>
		/// Constructs a ClientAdapterProtocol instance.
		/// </summary>
		/// <param name="app">the ClientAdapterToolkitApp instance that owns this protocol</param>
		public ClientAdapterProtocol(ClientAdapterToolkitApp app)
		{
			// The permission is checked here, and again in every connection constructor.
			if (!Api.Perms.ToolkitPerms.IsPermed("CA")) {
				throw new ToolkitPermsException("ClientAdapterProtocol not permissioned: YPERMS VALUE DOTNETTOOLKIT/CA=YES REQUIRED");
			}
		}

		/// <summary>
		/// Gets the protocol tracer used for debugging or packet inspection.  By default the ClientAdapterProtocol
		/// writes traced messages to the application log.
		/// </summary>
		public IProtocolTracer Tracer
		{
			get
			{
				return _trace;
			}
		}

		/// <summary>
		/// Called by the ClientAdapterToolkitApp to initialize all aspects of this protocol.  This can be called by clients to explicitly initialized
		/// the protocol without creating a new query/connection.
		/// </summary>
		public override void Initialize()
		{
			// Idempotent; each Create method calls it before building a connection.
			if (!_initialized)
			{
				Native.ClientAdapter.Startup();
				_initialized = true;
			}
		}

		/// <summary>
		/// Called by the ClientAdapterToolkitApp to cleanup all aspects of this protocol.  This can be called by clients to explicitly cleanup the protocol
		/// in case it was previously initialized via Initialize.
		/// </summary>
		public override void Cleanup()
		{
			Cleanup(false);
		}

		/// <summary>
		/// force is passed through to the native shutdown; Cleanup() passes false and the owning
		/// app passes true.
		/// </summary>
		public void Cleanup(bool force)
		{
			if (_initialized)
			{
				Native.ClientAdapter.Shutdown(force);
				_initialized = false;
			}
		}

		/// <summary>
		/// Called by the ClientAdapterToolkitApp to create a ClientAdapterConnection.
		/// </summary>
		/// <param name="machine">a valid machine specification</param>
		/// <param name="service">a valid service specification</param>
		/// <param name="topic">a valid topic specification</param>
		/// <returns>a ClientAdapterConnection object</returns>
		public override Connection CreateConnection(string machine, string service, string topic) 
		{
			Initialize();
			return new ClientAdapterConnection(machine, service, topic, this);
		}

		public Connection CreateConnectionWithMode(string machine, string service, string topic, ClientAdapterConnection.Mode mode)
		{
			Initialize();
			return new ClientAdapterConnection(machine, service, topic, this, mode);
		}

		public Connection CreateConnectionForUser(string machine, string service, string topic, string user, string domain) 
		{
			Initialize();
			return new ClientAdapterConnection(machine, service, topic, this, user, domain);
		}
	}
}

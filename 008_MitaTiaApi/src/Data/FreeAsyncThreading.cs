using MitaTia.Api.Communication;

namespace MitaTia.Api.Data
{
	// 
	// This toolkit functions much like it would if placed on a win32 form... that is, we expect that you have built your program
	// so that all major interactions with a MitaTia query are occurring on a single thread that is also responding to win32 ui
	// notification messages.  
	//
	// This class implements a "no magic" threading model that DOES NOT attempt to move toolkit query interactions to single threads 
	// and synchronize them with the win32 ui.  This allows something such as you placing synchronous, blocking queries in the callback
	// methods of your object without the same emphasis placed on "not blocking". 
	//
	// This flexibility comes at a cost of ease of use.  Execution of a simple ExecuteAck function from withing a event callback occurs on the
	// Interop thread... not the main toolkit event loop... so you need to invoke your method calls yourself in ways take care of when
	// you need to remote calls to the main win32 thread.
	//
	// As an example... stock perms use a Timer control...which is NOT threadsafe and thus cannot be called how you might prefer.
	// We want to keep the focus of this class around usage for stuff OUTSIDE the realm of windows...  using libraries you create/own/manage
	// that have their own threading models (such as COM-compliant controls, OCX, ActiveX, or other (proprietary .net) Windows Forms controls).
	//
	/// <summary>
	/// The free-style threading model completely isolates calls to the underlying Rt Toolkit COM DLL threads generated during
	/// processing.  No special consideration is taken to account for calls happening on the main windows event loop... other than
	/// this class guranteess that all .NET events invoked by this mechanism occur on separate, disconnected threads.  This is basically
	/// a trivial implementation of the IAsyncThreading interface.
	/// </summary>
	/// <seealso cref="IAsyncThreading"/>
	public class FreeAsyncThreading : IAsyncThreading
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FreeAsyncThreading()
		{
		}

		/// <summary>
		/// Generate the callback/event for the ExecuteAck type of processing
		/// </summary>
		/// <param name="sender">see IAsyncThreading interface for details</param>
		/// <param name="aea">see IAsyncThreading interface for details</param>
		public void DispatchExecuteAck(object sender, AckEventArgs aea)
		{
			// Each dispatch calls straight into the query on the caller's thread; no marshalling
			// to the UI thread happens here.
			AsyncQuery aq = sender as AsyncQuery;
			// A sender that is not an AsyncQuery is silently ignored, so the event is dropped.
			if (aq != null)
				aq.ExecuteAckCallback(aea);
		}

		/// <summary>
		/// Generate the callback/event for the OtherAck type of processing
		/// </summary>
		/// <param name="sender">see IAsyncThreading interface for details</param>
		/// <param name="aea">see IAsyncThreading interface for details</param>
		public void DispatchOtherAck(object sender, AckEventArgs aea)
		{
			AsyncQuery aq = sender as AsyncQuery;
			if (aq != null)
				aq.OtherAckCallback(aea);
		}

		/// <summary>
		/// Generate the callback/event for the RequestData type of processing
		/// </summary>
		/// <param name="sender">see IAsyncThreading interface for details</param>
		/// <param name="dea">see IAsyncThreading interface for details</param>
		public void DispatchRequestData(object sender, DataEventArgs dea)
		{
			AsyncQuery aq = sender as AsyncQuery;
			if (aq != null)
				aq.RequestDataCallback(dea);
		}

		/// <summary>
		/// Generate the callback/event for the AdviseData type of processing
		/// </summary>
		/// <param name="sender">see IAsyncThreading interface for details</param>
		/// <param name="dea">see IAsyncThreading interface for details</param>
		public void DispatchAdviseData(object sender, DataEventArgs dea)
		{
			AsyncQuery aq = sender as AsyncQuery;
			if (aq != null)
				aq.AdviseDataCallback(dea);
		}

		/// <summary>
		/// Generate the callback/event for the Terminate type of processing
		/// </summary>
		/// <param name="sender">see IAsyncThreading interface for details</param>
		/// <param name="ea">>see IAsyncThreading interface for details</param>
		public void DispatchTerminate(object sender, System.EventArgs ea)
		{
			AsyncQuery aq = sender as AsyncQuery;
			if (aq != null)
				aq.TerminateCallback(ea);
		}

		/// <summary>
		/// Generate the callback/event for the Execute type of processing
		/// </summary>
		/// <param name="sender">see IAsyncThreading interface for details</param>
		/// <param name="dea">see IAsyncThreading interface for details</param>
		public void DispatchExecute(object sender, ExecuteEventArgs dea)
		{
			AsyncQuery aq = sender as AsyncQuery;
			if (aq != null)
				aq.ExecuteCallback(dea);
		}

		/// <summary>
		/// This never really gets called... but we implment the interface method...
		/// </summary>
		public string Name
		{
			// A fixed name for this threading model.
			get { return "FreeAsyncThreading"; }
		}
	}
}

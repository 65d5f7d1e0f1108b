using System;

using MitaTia.Api.Application;
using MitaTia.Api.Communication;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// Describes an event notification originating directly from a client adapter object.
    /// This defines an interface to use as a boundary condition for including client
    /// adapter code in an application assembly
    /// </summary>
    public interface IAsyncThreading
    {
        // This interface one-to-one with IAsynchronousCallback in CoreCommunication.h

        /// <summary>
        /// Typically, calls will be queued in an Application-specific way
        /// </summary>
        void DispatchExecuteAck( object sender, AckEventArgs aea );
        /// <summary>
        /// Typically, calls will be queued in an Application-specific way
        /// </summary>
        void DispatchOtherAck( object sender, AckEventArgs aea );
        /// <summary>
        /// Typically, calls will be queued in an Application-specific way
        /// </summary>
        void DispatchRequestData( object sender, DataEventArgs dea );
        /// <summary>
        /// Typically, calls will be queued in an Application-specific way
        /// </summary>
        void DispatchAdviseData( object sender, DataEventArgs dea );
        /// <summary>
        /// Typically, calls will be queued in an Application-specific way
        /// </summary>
        void DispatchTerminate( object sender, EventArgs ea );
        /// <summary>
        /// Typically, calls will be queued in an Application-specific way
        /// </summary>
        void DispatchExecute( object sender, ExecuteEventArgs aea );
        /// <summary>
        /// Each client adapter class has a name
        /// </summary>
        string Name { get; }
    }
}

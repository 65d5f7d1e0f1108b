using System;
using MitaTia.Api.Communication;

namespace MitaTia.Api.Domain
{
    /// <summary>
    /// Delegate for the event raised by an ExtensibleTable
    /// </summary>
    /// <typeparam name="T">A type derived from ExtensibleRecord</typeparam>
    /// <param name="sender">The sender</param>
    /// <param name="args">DataEventArgs of the type (containing proper type references)</param>
    public delegate void DelDataEventArgs<T>(object sender, DataEventArgs<T> args) where T : ExtensibleRecord, new();

    /// <summary>
    /// Eventhandler for dead connection (Something became unreachable)
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="args">Not used</param>
    public delegate void DelOnDead(object sender, EventArgs args);

    /// <summary>
    /// Eventhandler for live connection (Something established connection)
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="args">Not used</param>
    public delegate void DelOnLive(object sender, EventArgs args);
}

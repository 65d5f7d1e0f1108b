using System.Security;

using MitaTia.Api.Application;
using MitaTia.Api.Communication;

namespace MitaTia.Api.ClientAdapter.Native
{
    //
    // Included as-is are the following native file types, converted into C# classes.
    //

    // FILE NAME			FILE TYPE
    // CaConnect.h			[GEN:IN]

    #region Enumerations

    // ----------------------------------------------------
    // from CaConnect.h
    // ----------------------------------------------------

    enum CaConnect : uint
    {
        /// <summary>
        /// Default CA connection
        /// </summary>
        CA = 0,
        /// <summary>
        /// Old-style direct connection to MIMEDOR server
        /// </summary>
        NativeTalipc,
        /// <summary>
        /// New style connection through Infrastructure service directly to MIMEDOR server
        /// </summary>
        CADirectConnect,
    }

    #endregion
}

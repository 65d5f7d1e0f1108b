/*
 * Thrown by MimedorTable.Send when the table is not Live.
 */
using System;

namespace MitaTia.Api.Domain
{
    public class TableNotLiveException : Exception { }
}

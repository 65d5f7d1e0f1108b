/*
 * Public exception type, constructible only inside this assembly, carrying a message and optional
 * inner exception.
 */
using System;

namespace MitaTia.Api.Exceptions
{
	public class SyncTimeoutException : ApplicationException
	{
		 internal SyncTimeoutException(string message) : base(message){}
		 internal SyncTimeoutException(string message, Exception ex) : base(message, ex) { }
	}
}

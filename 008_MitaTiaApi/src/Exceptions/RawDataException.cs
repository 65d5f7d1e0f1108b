using System;

namespace MitaTia.Api.Exceptions
{
	/// <summary>
	/// RT-specific error type... Basically the same as an FieldError.InvalidData value
	/// </summary>
	public class RawDataException : ApplicationException
	{
		/// <summary>
		/// Don't let external toolkit developer create this class type
		/// </summary>
		/// <param name="message">string constituting the message</param>
		internal RawDataException(string message) : base(message) { }
		/// <summary>
		/// Keeps the underlying failure as InnerException so the raw cause of the bad data is not
		/// lost.
		/// </summary>
		internal RawDataException(string message, Exception ex) : base(message, ex) { }
	}
}

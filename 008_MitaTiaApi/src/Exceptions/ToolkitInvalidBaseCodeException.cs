namespace MitaTia.Api.Exceptions
{
	/// <summary>
	/// Represents exception thrown when user attempts to write data with an invalid base code
	/// </summary>
	internal class ToolkitInvalidBaseCodeException : ToolkitArgumentException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The message for the exception</param>
		internal ToolkitInvalidBaseCodeException(string message) : base(message) { }
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The message for the exception</param>
		/// <param name="ex">The exception thrown earlier in the call stack that caused this ToolkitInvalidBaseCodeException</param>
		internal ToolkitInvalidBaseCodeException(string message, System.Exception ex) : base(message, ex) { }
	}
}

namespace MitaTia.Api.Exceptions
{
	/// <summary>
	/// Represents exception thrown when an invalid argument is provided to a toolkit method
	/// </summary>
	public class ToolkitArgumentException : System.ArgumentException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The message for the exception</param>
		internal ToolkitArgumentException(string message) : base(message) { }
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The message for the exception</param>
		/// <param name="ex">The exception thrown earlier in the call stack that caused this ToolkitArgumentException</param>
		internal ToolkitArgumentException(string message, System.Exception ex) : base(message, ex) { }
	}
}

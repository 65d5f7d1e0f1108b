namespace MitaTia.Api.Exceptions
{
	/// <summary>
	/// Represents exception thrown where the argument is expected to be non-null
	/// </summary>
	public class ToolkitArgumentNullException : System.ArgumentNullException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The message for the exception</param>
		internal ToolkitArgumentNullException(string message) : base(message) { }
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The message for the exception</param>
		/// <param name="ex">The exception thrown earlier in the call stack that caused this ToolkitArgumentNullException</param>
		internal ToolkitArgumentNullException(string message, System.Exception ex) : base(message, ex) { }
	}
}

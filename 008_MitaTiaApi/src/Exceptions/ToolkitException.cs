using System;

namespace MitaTia.Api.Exceptions
{

	/// <summary>
	/// Class representing a toolkit level exception.  This exception is thrown
	/// whenever the toolkit encounters an unexpected error.  Such exceptions
	/// usually wrap an encapsulated exception supplied via the 'ex' parameter to the
	/// constructor.  This exception typically indicates either a programmer 
	/// error.
	/// </summary>
	public class ToolkitException : ApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Explanation of the exception</param>
		public ToolkitException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Explanation of the exception</param>
		/// <param name="ex">The exception that was continued/wrapped in this exception</param>
		public ToolkitException(string message, Exception ex) : base(message, ex)
		{
		}
	}
}

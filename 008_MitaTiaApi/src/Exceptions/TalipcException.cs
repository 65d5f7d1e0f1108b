using System;

namespace MitaTia.Api.Exceptions
{
	/// <summary>
	/// Represents MitaTia exceptions.  Any exception in the toolkit (that we know about... see
	/// below) should be an exception of this type or a subclass of this type.  However, as
	/// we rely on a C++ client library, there are a lot of errors where the client library is
	/// continueing to run into the managed code that we are issued to worry about.   THIS should never
	/// happen, but we have seen rare occasions where it has.  For API programmers, that adhere to
	/// our idea of what PERMS should be handling this error stuff for us, expecting these specific
	/// error types will be sufficient.   However, for cases where the C++ client library is still
	/// running after the managed code thinks it is shutdown, these managed exceptions we wrap into
	/// can be thrown from places where the C++ library needs managed support (RTData, RTDataExchange,
	/// and PermsUtils mainly).
	/// </summary>
	public class TalipcException : ApplicationException
	{
		/// <summary>
		/// The most commonly thrown exceptions are ones that have an error message.
		/// </summary>
		/// <param name="message"></param>
		internal TalipcException(string message) : base(message) 
		{
		}

		/// <summary>
		/// Sometimes, there exists an actual root cause exception inside of MitaTia that we have
		/// no visible to PERMS stuff... in these cases, we need to be able to tell you (the
		/// application programmer) what the issue is, as we have trapped exceptions.  Unfortunately,
		/// we can't always just let the exceptions get thrown, because they might be thrown from
		/// inside of a C++ control, and crash RT.  This constructor allows us to wrap the outlying
		/// exception in a TalipcException's InnerException property, and still provide a meaningful
		/// conventional message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex"></param>
		internal TalipcException(string message, Exception ex) : base(message, ex)
		{
		}
	}
}

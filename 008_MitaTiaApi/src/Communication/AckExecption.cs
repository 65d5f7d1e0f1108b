using System;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// An Ack exception, holding the arguments to the exception.
    /// Used for interfaces to asynchronous services, ie. AsyncQueryEx.
    /// </summary>
    public class AckExecption : Exception
    {
        /// <summary>
        /// The ack that caused the failure. Callers read its Item and Status to see which operation
        /// failed and why.
        /// </summary>
        private AckEventArgs m_arg;

        /// <summary>
        /// Construct an acknowledgement exception.
        /// </summary>
        /// <param name="arg"></param>
        public AckExecption(AckEventArgs arg)
        {
            // The base Exception is built with no message, so the detail lives only in Arg.
            m_arg = arg;
        }

        /// <summary>
        /// Exception event arguments.
        /// <see cref="AckEventArgs"/>
        /// </summary>
        public AckEventArgs Arg
        {
            get
            {
                return m_arg;
            }
        }
    }
}

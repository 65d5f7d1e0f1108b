/*
 * Wraps the ClientAdvise that an unadvise refers to, fixed at construction; it holds the same data
 * as NewUnadviseEventArgs.
 */
using System;

namespace MitaTia.Api.Communication
{
    public class UnadviseEventArgs : EventArgs
    {
        ClientAdvise m_advise;
        public UnadviseEventArgs(ClientAdvise advise)
        {
            m_advise = advise;
        }
        public ClientAdvise Advise
        {
            get
            {
                return m_advise;
            }
        }
    }
}

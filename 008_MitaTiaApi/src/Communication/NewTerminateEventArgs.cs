/*
 * Wraps the ClientConnection that a terminate event concerns; as an internal type, it is not
 * visible outside this assembly.
 */
using System;

namespace MitaTia.Api.Communication
{
    internal class NewTerminateEventArgs : EventArgs
    {
        ClientConnection m_client;
        public NewTerminateEventArgs(ClientConnection client)
        {
            m_client = client;
        }
        public ClientConnection Client
        {
            get
            {
                return m_client;
            }
        }
    }
}

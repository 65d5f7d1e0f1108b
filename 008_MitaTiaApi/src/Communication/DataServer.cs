/*
 * Defines a base for a server side that announces each new client through the OnNewClient event.
 * It also defines the event-argument classes that wrap each kind of client action for delivery to
 * handlers: new client, execute, request, advise, unadvise, execute ack and poke. Each argument
 * class holds one reference fixed at construction, and only NewAdviseEventArgs adds a settable
 * flag.
 */
using System;

using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Communication
{
    /// <summary>
    /// NB: VERY EXPERIMENTAL, UNTESTED, DO NOT USE
    /// You should not rely on this API (i.e. expect it to still exist in the form that it is now in a future build)
    /// </summary>
    public abstract class DataServer
    {
        public delegate void NewClientHandler(object sender, NewClientEventArgs ncea);
        /// <summary>
        /// Handlers receive the DataServer itself as the sender.
        /// </summary>
        public event NewClientHandler OnNewClient;

        /// <summary>
        /// Raises OnNewClient synchronously on the calling thread. When nothing is subscribed, the
        /// announcement is dropped silently and no error is raised.
        /// </summary>
        protected void DispatchClient(NewClientEventArgs arg)
        {
            if (OnNewClient != null)
                OnNewClient(this, arg);
        }
    }

    public class NewClientEventArgs : EventArgs
    {
        ClientConnection m_client;
        public NewClientEventArgs(ClientConnection client)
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

    public class NewExecuteEventArgs : EventArgs
    {
        ClientExecute m_exe;
        public NewExecuteEventArgs(ClientExecute exe)
        {
            m_exe = exe;
        }
        public ClientExecute Execute
        {
            get
            {
                return m_exe;
            }
        }
    }

    public class NewRequestEventArgs : EventArgs
    {
        ClientRequest m_req;
        public NewRequestEventArgs(ClientRequest req)
        {
            m_req = req;
        }
        public ClientRequest Request
        {
            get
            {
                return m_req;
            }
        }
    }

    /// <summary>
    /// Reuses the ClientAdvise type that advise arguments carry rather than a separate unadvise
    /// type.
    /// </summary>
    public class NewUnadviseEventArgs : EventArgs
    {
        ClientAdvise m_advise;
        public NewUnadviseEventArgs(ClientAdvise advise)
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

    public class NewAdviseEventArgs : EventArgs
    {
        ClientAdvise m_advise;
        public NewAdviseEventArgs(ClientAdvise advise)
        {
            m_advise = advise;
            // Starts true, so an advise is marked for acknowledgement unless a handler clears the
            // flag.
            ShouldAckAdvise = true;
        }
        public ClientAdvise Advise
        {
            get
            {
                return m_advise;
            }
        }
        public bool ShouldAckAdvise { get; set; }
    }

    public class NewExecuteAckEventArgs : EventArgs
    {
        ClientExecuteAck m_exe;
        public NewExecuteAckEventArgs(ClientExecuteAck exe)
        {
            m_exe = exe;
        }
        public ClientExecuteAck ExecuteAck
        {
            get
            {
                return m_exe;
            }
        }
    }
    
    public class NewPokeEventArgs : EventArgs
    {
        ClientPoke m_poke;
        public NewPokeEventArgs(ClientPoke poke)
        {
            m_poke = poke;
        }
        public ClientPoke Poke
        {
            get
            {
                return m_poke;
            }
        }
    }
}

/*
 * Builds the named-pipe binding, the address and the full endpoint for the agent's IService
 * contract, so the client side and the server side get the same settings. CreateEndpoint combines
 * the other two methods. When MonoTransport is active, each piece is handed to it to be adapted
 * for that runtime.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Nordeno.PluginSystem.Agent.Contracts;

namespace Nordeno.PluginSystem.Agent
{
    ///-------------------------------------------------------------------------------------------
    /// <summary>
    /// This class contains logic to configure both the client-side and server-side configuration
    /// for the service and plugin communication.
    /// </summary>
    ///-------------------------------------------------------------------------------------------

    public static class ServiceConfiguration
    {
        #region Public Methods

        public static Binding CreateBinding ()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding ();

            // Messages and string content are capped at 1 MiB (1048576 bytes); in buffered pipe
            // transfer the buffer size and the received-message size have to agree.
            binding.MaxBufferSize = 1048576;
            binding.MaxReceivedMessageSize = 1048576L;
            binding.ReaderQuotas.MaxStringContentLength = 1048576;
            // Infinite timeouts keep an idle channel open and let long calls wait instead of
            // faulting.
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.SendTimeout = TimeSpan.MaxValue;
            binding.Security.Mode = NetNamedPipeSecurityMode.None;

            return MonoTransport.IsActive ? MonoTransport.CreateBinding (binding) : binding;
        }

        public static EndpointAddress CreateEndpointAddress (int sessionId)
        {
            // Each session gets its own pipe name; for example, session 2 gives a URI ending in
            // PluginSystemAgent2. The invariant culture keeps the number in plain digits.
            string uri = string.Format (CultureInfo.InvariantCulture, "net.pipe://localhost/Nordeno/PluginSystemAgent{0}", sessionId);

            // Under Mono each session's agent listens on its own port after the server's.
            return MonoTransport.IsActive ? MonoTransport.CreateEndpointAddress (new EndpointAddress (uri), 1 + sessionId) : new EndpointAddress (uri);
        }

        public static ServiceEndpoint CreateEndpoint (int sessionId)
        {
            var endPointAddress = CreateEndpointAddress (sessionId);
            var binding = CreateBinding ();
            // Reads the contract description from the service attributes on the IService type.
            var contract = ContractDescription.GetContract (typeof (IService));

            return MonoTransport.AdaptEndpoint (new ServiceEndpoint (contract, binding, endPointAddress));
        }
        #endregion
    }
}

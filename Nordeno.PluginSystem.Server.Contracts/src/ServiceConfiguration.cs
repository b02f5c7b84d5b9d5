using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Nordeno.PluginSystem.Server.Contracts;

namespace Nordeno.PluginSystem.Server 
{
    /// <summary>
    /// Provides the shared factory methods for the service configuration.
    /// </summary>
    public static class ServiceConfiguration 
    {
        /// <summary>
        /// Creates a new <see cref="NetNamedPipeBinding"/> for the <see cref="IService"/> service contract
        /// (its TCP stand-in under Mono).
        /// </summary>
        /// <returns>A new instance of the created binding.</returns>
        public static Binding CreateBinding() 
        {
            var binding = new NetNamedPipeBinding 
            {
                MaxBufferSize = 1048576,
                MaxReceivedMessageSize = 1048576,
                ReaderQuotas = 
                {
                    MaxStringContentLength = 1048576
                },
                ReceiveTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.MaxValue,
                Security = 
                {
                    Mode = NetNamedPipeSecurityMode.None
                }
            };
            return MonoTransport.IsActive ? MonoTransport.CreateBinding(binding) : binding;
        }

        /// <summary>
        /// Creates a new endpoint address for the <see cref="IService"/> service contract.
        /// </summary>
        /// <returns>A new instance of the endpoint address.</returns>
        public static EndpointAddress CreateEndpointAddress() 
        {
            var address = new EndpointAddress("net.pipe://localhost/Nordeno/PluginSystem");
            return MonoTransport.IsActive ? MonoTransport.CreateEndpointAddress(address, 0) : address;
        }

        /// <summary>
        /// Creates a new service endpoint for the <see cref="IService"/> service contract.
        /// </summary>
        /// <returns>A new instance of the service endpoint.</returns>
        public static ServiceEndpoint CreateEndpoint() 
        {
            return MonoTransport.AdaptEndpoint(new ServiceEndpoint(
                ContractDescription.GetContract(typeof(IService)), 
                CreateBinding(), 
                CreateEndpointAddress()));
        }
    }
}

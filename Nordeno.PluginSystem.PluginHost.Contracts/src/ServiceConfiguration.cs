using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Nordeno.PluginSystem.PluginHost.Contracts;

namespace Nordeno.PluginSystem.PluginHost
{
    /// <summary>
    /// Contains service configuration helper methods
    /// </summary>
    public static class ServiceConfiguration
    {
        private static Binding CreateBinding()
        {
            var binding = new NetNamedPipeBinding();
            binding.MaxBufferSize = 1024 * 1024;
            binding.MaxReceivedMessageSize = 1024 * 1024;
            binding.ReaderQuotas.MaxStringContentLength = 1024 * 1024;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.SendTimeout = TimeSpan.MaxValue;

            return MonoTransport.IsActive ? MonoTransport.CreateBinding(binding) : binding;
        }

        private static EndpointAddress CreateEndpointAddress(string hostId)
        {
            var address = new EndpointAddress(@"net.pipe://localhost/PluginHost" + hostId);
            // Under Mono each host listens on a port derived from its identifier, above the agents'.
            return MonoTransport.IsActive ? MonoTransport.CreateEndpointAddress(address, 100 + hostId.Aggregate(0, (hash, c) => (hash * 31 + c) % 20000)) : address;
        }

        /// <summary>
        /// Creates service an endpoint for the specified host identifier
        /// </summary>
        public static ServiceEndpoint CreateEndpoint(string hostId)
        {
            var contract = ContractDescription.GetContract(typeof(IService));
            return MonoTransport.AdaptEndpoint(new ServiceEndpoint(contract, CreateBinding(), CreateEndpointAddress(hostId)));
        }

        private static DuplexChannelFactory<IService> CreateChannelFactory(string hostId, IServiceCallback callback)
        {
            return new DuplexChannelFactory<IService>(new InstanceContext(callback), CreateBinding(), CreateEndpointAddress(hostId));
        }

        /// <summary>
        /// Creates a service channel proxy for the specified host identifier
        /// </summary>
        public static DuplexServiceChannel<IService, IServiceCallback> CreateChannel(
            string hostId,
            IServiceCallback callback)
        {
            return new DuplexServiceChannel<IService, IServiceCallback>(CreateChannelFactory(hostId, callback));
        }
    }
}

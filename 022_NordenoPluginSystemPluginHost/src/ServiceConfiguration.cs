using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Nordeno.PluginSystem.PluginHost.Contracts;

namespace Nordeno.PluginSystem.PluginHost
{
    /// <summary>
    /// Contains service configuration helper methods
    /// </summary>
    public static class ServiceConfiguration
    {
        private static NetNamedPipeBinding CreateBinding()
        {
            var binding = new NetNamedPipeBinding();
            binding.MaxBufferSize = 1024 * 1024;
            binding.MaxReceivedMessageSize = 1024 * 1024;
            binding.ReaderQuotas.MaxStringContentLength = 1024 * 1024;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.SendTimeout = TimeSpan.MaxValue;

            return binding;
        }

        private static EndpointAddress CreateEndpointAddress(string hostId)
        {
            return new EndpointAddress(@"net.pipe://localhost/PluginHost" + hostId);
        }

        /// <summary>
        /// Creates service an endpoint for the specified host identifier
        /// </summary>
        public static ServiceEndpoint CreateEndpoint(string hostId)
        {
            var contract = ContractDescription.GetContract(typeof(IService));
            return new ServiceEndpoint(contract, CreateBinding(), CreateEndpointAddress(hostId));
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

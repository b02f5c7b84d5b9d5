/*
 * Provides a WCF duplex client for IService, with server callbacks dispatched to the object held
 * in the supplied InstanceContext.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Nordeno.PluginSystem.Server.Contracts;

namespace Nordeno.PluginSystem.Server
{
    public sealed class ServiceClient : DuplexClientBase<IService>
    {
        public ServiceClient(InstanceContext instanceContext, Binding binding, EndpointAddress endpointAddress)
            : base(instanceContext, binding, endpointAddress)
        {
        }

        /// <summary>
        /// Makes the base class's protected Channel public, so callers can invoke IService
        /// operations directly.
        /// </summary>
        public IService Channel
        {
            get { return base.Channel; }
        }
    }
}

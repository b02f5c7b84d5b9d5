using System;
using System.ServiceModel;
using Nordeno.PluginSystem.Server.Contracts;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the contract of the Nordeno.PluginSystem.Server service.
    /// </summary>
    [ServiceContract(Namespace = "http://www.nordeno.com/PluginSystem/ServerService", CallbackContract = typeof(IServiceCallback))]
    public interface IService
    {
        /// <summary>
        /// Registers new plugin and notifies the clients about changes.
        /// </summary>
        /// <param name="request">The request to register new plugin.</param>
        /// <returns>The response on registering the new plugin.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        AddPluginResponse AddPlugin(AddPluginRequest request);

        /// <summary>
        /// Removes registered plugin and notifies the clients about changes.
        /// </summary>
        /// <param name="request">The request to remove registered plugin.</param>
        /// <returns>The response on removing registered plugin.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        RemovePluginResponse RemovePlugin(RemovePluginRequest request);

        /// <summary>
        /// Gets detailed info about registered plugins.
        /// </summary>
        /// <param name="request">The request to get registered plugins.</param>
        /// <returns>The response on the operation.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        GetPluginsResponse GetPlugins(GetPluginsRequest request);

        /// <summary>
        /// Subscribes on service updates.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        void Subscribe();

        /// <summary>
        /// Unsubscribes from the service updates.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        void Unsubscribe();
    }
}

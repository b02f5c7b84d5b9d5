using System.ServiceModel;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Defines a service callback operations invoked by the host in the response
    /// for the corresponding IService operations.
    /// </summary>
    public interface IServiceCallback
    {
        /// <summary>
        /// Notifies the plugin system that the operation properties were updated from within the plugin
        /// </summary>
        [OperationContract]
        OperationPropertiesChangedResponse OperationPropertiesChanged(OperationPropertiesChangedRequest request);
    }
}

using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the service method response to the operation properties changed
    /// notification from the plugin system
    /// </summary>
    [DataContract]
    public sealed class OperationPropertiesChangedResponse
    {
    }
}

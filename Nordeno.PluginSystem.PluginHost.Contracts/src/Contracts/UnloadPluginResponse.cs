using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the service method response
    /// </summary>
    [DataContract]
    public sealed class UnloadPluginResponse
    {
    }
}

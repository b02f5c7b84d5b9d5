using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the UpdateOperation method response
    /// </summary>
    [DataContract]
    public sealed class UpdateOperationResponse
    {
    }
}

using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the response on removing registered plugin.
    /// </summary>
    [DataContract]
    public sealed class RemovePluginResponse
    {
    }
}

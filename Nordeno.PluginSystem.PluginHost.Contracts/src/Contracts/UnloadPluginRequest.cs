using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the service method request for unloading a plugin
    /// </summary>
    [DataContract]
    public sealed class UnloadPluginRequest
    {
        /// <summary>
        /// Gets or sets the plugin identifier
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the request to remove registered plugin.
    /// </summary>
    [DataContract]
    public sealed class RemovePluginRequest
    {
        /// <summary>
        /// Gets or sets the ID of the plugin to remove.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }
    }
}

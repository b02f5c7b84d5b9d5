using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the response on registering new plugin.
    /// </summary>
    [DataContract]
    public sealed class AddPluginResponse
    {
        /// <summary>
        /// Gets or sets an ID to the registered plugin.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the request to receive a notification about plugin added.
    /// </summary>
    [DataContract]
    public sealed class PluginAddedCallbackDto
    {
        /// <summary>
        /// Gets or sets the unique ID of the added plugin.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Server.Contracts
{
    /// <summary>
    /// Represents the request to receive a notification about plugin removed.
    /// </summary>
    [DataContract]
    public sealed class PluginRemovedCallbackDto
    {
        /// <summary>
        /// Gets or sets the unique ID of the removed plugin.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }
    }
}

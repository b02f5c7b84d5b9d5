using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the service method request for loading a plugin
    /// </summary>
    [DataContract]
    public sealed class LoadPluginRequest
    {
        /// <summary>
        /// Gets or sets the plugin identifier
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }

        /// <summary>
        /// Gets or sets the path to one of the plugin entry points
        /// </summary>
        [DataMember(IsRequired = true)]
        public string EntryModulePath { get; set; }
    }
}

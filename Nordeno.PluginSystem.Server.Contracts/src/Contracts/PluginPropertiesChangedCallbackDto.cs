using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the request to receive a notification about plugin properties changed.
    /// </summary>
    [DataContract]
    public sealed class PluginPropertiesChangedCallbackDto
    {
        /// <summary>
        /// Gets or sets the unique ID of the plugin with changed properties.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }

        /// <summary>
        /// Gets or sets the updater of the changed plugin properties.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public PropertyCollectionUpdater Properties { get; set; }
    }
}

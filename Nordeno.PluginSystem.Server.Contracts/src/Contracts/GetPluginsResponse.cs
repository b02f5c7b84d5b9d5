using System.Collections.Generic;
using System.Runtime.Serialization;
using Nordeno.PluginSystem;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the response on getting the plugins.
    /// </summary>
    [DataContract]
    public sealed class GetPluginsResponse
    {
        /// <summary>
        /// Gets or sets the registered plugins.
        /// </summary>
        [DataMember(IsRequired = true)]
        public IList<Plugin> Plugins { get; set; }

        /// <summary>
        /// Represents the returned registered plugin.
        /// </summary>
        [DataContract]
        [KnownType(typeof(PropertyCollection))]
        public sealed class Plugin
        {
            /// <summary>
            /// Gets or sets the properties of the plugin.
            /// </summary>
            [DataMember(IsRequired = true)]
            public IPropertyCollection Properties { get; set; }
        }
    }
}

using System.Runtime.Serialization;
using System.ServiceModel;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the request to register new plugin.
    /// </summary>
    [DataContract]
    public sealed class AddPluginRequest
    {
        /// <summary>
        /// Gets or sets the path to the plugin definition.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string PluginDefinitionPath { get; set; }
    }
}

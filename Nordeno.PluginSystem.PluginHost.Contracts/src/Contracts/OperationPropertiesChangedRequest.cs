using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the service method request informing that operation properties were changed by a plugin
    /// </summary>
    [DataContract]
    public sealed class OperationPropertiesChangedRequest
    {
        /// <summary>
        /// Gets or sets changed operation properties
        /// </summary>
        [DataMember(IsRequired = true)]
        public PropertyCollectionUpdater Properties { get; set; }
    }
}

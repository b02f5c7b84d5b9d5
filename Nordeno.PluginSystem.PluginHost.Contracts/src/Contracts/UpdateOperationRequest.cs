using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the UpdateOperation method request
    /// </summary>
    [DataContract]
    public sealed class UpdateOperationRequest
    {
        /// <summary>
        /// Gets or sets the identifier of the operation to update
        /// The value is provided from the plugin system (as consumer of the plugin host service)
        /// to the plugin (as a provider).
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid OperationId { get; set; }

        /// <summary>
        /// Gets or sets new operation properties
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public PropertyCollectionUpdater Properties { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cancelation was requested
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Cancel { get; set; }
    }
}

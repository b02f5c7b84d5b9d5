using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the AddOperation method request
    /// </summary>
    [DataContract]
    public sealed class AddOperationRequest
    {
        /// <summary>
        /// Gets or sets the identifier of the plugin to create an operation for
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PluginId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the operation processor to create an operation for
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid ProcessorId { get; set; }

        /// <summary>
        /// Gets or sets the initial properties of the operation
        /// </summary>
        [DataMember(IsRequired = true)]
        public PropertyCollection Properties { get; set; }
    }
}

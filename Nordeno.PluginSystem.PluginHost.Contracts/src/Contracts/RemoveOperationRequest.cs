using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the service method request to remove (delete) an operation
    /// </summary>
    [DataContract]
    public sealed class RemoveOperationRequest
    {
        /// <summary>
        /// Gets or sets the identifier of the operation to remove
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid OperationId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the AddOperation method response
    /// </summary>
    [DataContract]
    public sealed class AddOperationResponse
    {
        /// <summary>
        /// Gets or sets the identifier of the created operation
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid OperationId { get; set; }
    }
}

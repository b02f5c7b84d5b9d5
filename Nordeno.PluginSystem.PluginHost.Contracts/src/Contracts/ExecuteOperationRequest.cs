using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents an operation execution request
    /// </summary>
    [DataContract]
    public sealed class ExecuteOperationRequest
    {
        /// <summary>
        /// Gets or sets operation identifier
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid OperationId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IServiceCallback.OperationUpdated"/>.
    /// </summary>
    [DataContract]
    sealed public class OperationUpdatedRequest
    {
        /// <summary>
        /// this property is required. 
        /// </summary>
        [DataMember (IsRequired = true)]
        public Guid OperationId { get; set; }

        /// <summary>
        /// this property is required. 
        /// </summary>
        [DataMember (IsRequired = true)]
        public PropertyCollectionUpdater Properties { get; set; }
    }
}

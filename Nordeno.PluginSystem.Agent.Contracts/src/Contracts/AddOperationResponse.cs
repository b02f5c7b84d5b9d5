using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.AddOperation"/>.
    /// </summary>
    [DataContract]
    sealed public class AddOperationResponse
    {
        /// <summary>
        /// this property is required.
        /// </summary>
        [DataMember (IsRequired = true)]
        public Guid OperationId { get; set; }

    }
}

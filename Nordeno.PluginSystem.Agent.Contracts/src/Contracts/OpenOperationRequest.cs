using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.OpenOperation"/>.
    /// </summary>
    [DataContract]
    sealed public class OpenOperationRequest
    {
        /// <summary>
        /// this property is required. 
        /// </summary>
        [DataMember (IsRequired = true)]
        public Guid OperationId { get; set; }
    }
}

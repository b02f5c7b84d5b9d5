using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.GetOperations"/>.
    /// </summary>
    [DataContract]
    sealed public class GetOperationsRequest
    {
        /// <summary>
        /// This property is an optional. If not present, then all operations will be returned in the
        /// response.
        /// </summary>
        [DataMember (EmitDefaultValue = false)]
        public IList<Guid> OperationIds { get; set; }
    }
}

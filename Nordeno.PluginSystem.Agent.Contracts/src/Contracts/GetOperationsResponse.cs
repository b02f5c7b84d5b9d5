using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.GetOperations"/>.
    /// </summary>
    [DataContract]
    sealed public class GetOperationsResponse
    {
        /// <summary>
        /// This property is required. 
        /// </summary>
        [DataMember (IsRequired = true)]
        public IList<Operation> Operations { get; set; }

        #region

        [DataContract]
        [KnownType (typeof (PropertyCollection))]
        sealed public class Operation 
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
            public IPropertyCollection Properties { get; set; }
        }

        #endregion
    }
}

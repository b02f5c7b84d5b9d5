using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.AddOperation"/>.
    /// </summary>
    [DataContract]
    [KnownType (typeof (PropertyCollection))]
    sealed public class AddOperationRequest
    {
        /// <summary>
        /// this property is required. 
        /// </summary>
        [DataMember (IsRequired = true)]
        public IPropertyCollection Properties { get; set; }
    }
}

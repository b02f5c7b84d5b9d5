using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IServiceCallback.OperationUpdated"/>.
    /// </summary>
    [DataContract]
    public class OperationUpdatedResponse
    {
        /// <summary>
        /// This indicates whether an add in inside the application (service client) has been  
        /// handled to process the last updated state of the operation.
        /// 
        /// This property is optional.
        /// </summary>
        [DataMember (EmitDefaultValue = false)]
        public bool Handled { get; set; }
    }
}

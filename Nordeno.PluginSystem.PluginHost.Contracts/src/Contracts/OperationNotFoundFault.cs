using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Thrown when an operation with the specified identifier was not found
    /// </summary>
    [DataContract]
    public sealed class OperationNotFoundFault : ServiceFault
    {
        /// <summary>
        /// The fault SOAP action
        /// </summary>
        public new const string Action = "http://www.vendor.example/PluginSystem/PluginHost/OperationNotFoundFault";
    }
}

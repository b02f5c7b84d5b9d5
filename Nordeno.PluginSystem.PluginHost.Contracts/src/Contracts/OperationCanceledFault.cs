using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Thrown when an operation was explicitly canceled
    /// </summary>
    [DataContract]
    public sealed class OperationCanceledFault : ServiceFault
    {
        /// <summary>
        /// The fault SOAP action
        /// </summary>
        public new const string Action = "http://www.vendor.example/PluginSystem/PluginHost/OperationCanceledFault";
    }
}

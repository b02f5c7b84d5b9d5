using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents a service exception
    /// </summary>
    [DataContract]
    public class ServiceFault
    {
        /// <summary>
        /// The fault SOAP action
        /// </summary>
        public const string Action = "http://www.vendor.example/PluginSystem/PluginHost/ServiceFault";
    }
}

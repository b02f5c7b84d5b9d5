using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the faults that could be returned by the IService service contract operations.
    /// </summary>
    [DataContract]
    public class ServiceFault
    {
        /// <summary>
        /// The unique action URI.
        /// </summary>
        public const string Action = "http://www.nordeno.com/PluginSystem/Server/ServiceFault";
    }
}

using System;
using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    ///-------------------------------------------------------------------------------------------
    /// <summary>
    /// This class is a base class for all service faults. 
    /// </summary>
    ///-------------------------------------------------------------------------------------------

    [DataContract]
    public class ServiceFault
    {
        public const string Action = "http://www.nordeno.example/PluginSystem/Agent/ServiceFault";
    }

    ///-------------------------------------------------------------------------------------------
    /// <summary>
    /// This class represents a fault that is raised by the service when the requested operation
    /// cannot be found by the id passed in the request.
    /// </summary>
    ///-------------------------------------------------------------------------------------------

    [DataContract]
    public class OperationNotFoundFault : ServiceFault
    {
        public new const string Action = "http://www.nordeno.example/PluginSystem/Agent/OperationNotFoundFault";
    }
}

using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.OpenOperation"/>.
    /// </summary>
    [DataContract]
    sealed public class OpenOperationResponse 
    {
    }
}

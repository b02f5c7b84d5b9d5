using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.UpdateOperation"/>.
    /// </summary>
    [DataContract]
    sealed public class UpdateOperationResponse
    {
    }
}

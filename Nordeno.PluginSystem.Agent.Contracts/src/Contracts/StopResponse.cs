using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// based on <seealso cref="IService.Stop"/>.
    /// </summary>
    [DataContract]
    sealed public class StopResponse
    {
    }
}

using System.Collections.Concurrent;
using System.ServiceModel;
using Nordeno.PluginSystem.Agent.Contracts;
using Nordeno.PluginSystem.PluginHost.Contracts;

namespace Nordeno.PluginSystem.Agent
{
    /// <summary>
    /// Monitors an operation.
    /// </summary>
    internal sealed class OperationMonitor
    {
    }
}

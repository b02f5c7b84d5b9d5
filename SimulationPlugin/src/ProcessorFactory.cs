/*
 * Maps the processor identifier in the host's context to a new instance of one of three simulation
 * operations, and throws ProcessorNotFoundException for any other identifier.
 */
using Nordeno.PluginSystem.Plugin;
using SimulationPlugin.Processors;

namespace SimulationPlugin
{
    /// <summary>
    /// Hands the plug-in host the processor of each of the plug-in's processor identifiers.
    /// </summary>
    public sealed class ProcessorFactory : IProcessorFactory
    {
        public IProcessor CreateProcessor(IProcessorContext context)
        {
            // Each call returns a fresh processor. Identifiers are compared in order and the first
            // match wins.
            if (context.ProcessorId == SimulationOperation.ProcessorId)
                return new SimulationOperation();
            if (context.ProcessorId == SimulationSettingsOperation.ProcessorId)
                return new SimulationSettingsOperation();
            if (context.ProcessorId == SaveDeformedPartOperation.ProcessorId)
                return new SaveDeformedPartOperation();

            throw new ProcessorNotFoundException();
        }
    }
}

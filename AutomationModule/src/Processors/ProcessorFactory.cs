namespace AutomationModule.Processors
{
    using AutomationModule.Processors.Automation;
    using Nordeno.PluginSystem.Plugin;

    /// <summary>
    /// Gives the plug-in host a processor for each processor of the plug-in: the fixed ones of
    /// <see cref="AutomationModuleGuids"/> and the imported scripts, which the start window factory tells apart.
    /// </summary>
    public sealed class ProcessorFactory : IProcessorFactory
    {
        public IProcessor CreateProcessor(IProcessorContext context)
        {
            return new AutomationModuleProcessor(context);
        }
    }
}

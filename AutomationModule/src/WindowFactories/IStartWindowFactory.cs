/*
 * Declares a factory that is initialized with a processor Guid and creates a plain Window.
 */
using Nordeno.PluginSystem.Plugin;
using System;
using System.Windows;

namespace AutomationModule.WindowFactories
{
    public interface IStartWindowFactory
    {
        void Initialize(Guid processorIdFromXml);
        Window Create(Lazy<IProcessContext> processContext);
    }
}

/*
 * Declares a factory for the SelectAndExecuteScript window, given a lazily created process
 * context.
 */
using AutomationModule.Views.NewViews;
using Nordeno.PluginSystem.Plugin;
using System;

namespace AutomationModule.WindowFactories
{
    public interface ISelectAndExecuteScriptFactory
    {
        SelectAndExecuteScript Create(Lazy<IProcessContext> processContext);
    }
}

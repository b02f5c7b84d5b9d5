/*
 * Declares a factory for AdministratePythonScripts that receives a lazily created process context.
 */
using AutomationModule.Views;
using Nordeno.PluginSystem.Plugin;
using System;

namespace AutomationModule.WindowFactories
{
    public interface IAdministratePythonScriptsFactory
    {
        AdministratePythonScripts Create(Lazy<IProcessContext> processContext);
    }
}

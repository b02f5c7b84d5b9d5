/*
 * Declares a factory for ManageScripts; the script name is optional and defaults to null.
 */
using AutomationModule.Views.NewViews;
using Nordeno.PluginSystem.Plugin;
using System;

namespace AutomationModule.WindowFactories
{
    public interface IManageScriptsFactory
    {
        ManageScripts Create(Lazy<IProcessContext> processContext, string scriptName = null);
    }
}

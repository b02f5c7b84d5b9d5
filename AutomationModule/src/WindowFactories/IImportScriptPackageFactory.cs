/*
 * Declares a factory that creates an ImportPythonScriptPackage window without any arguments.
 */
using AutomationModule.Views;
using Nordeno.PluginSystem.Plugin;
using System.Windows;

namespace AutomationModule.WindowFactories
{
    public interface IImportScriptPackageFactory
    {
        ImportPythonScriptPackage Create();
    }
}

/*
 * Closes the whole WPF application when run, ignoring both the file-management argument and the
 * input path.
 */
using System.Windows;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.Helper.Decorators;

public class CloseFullApplicationDecorator : ICloseFullApplicationDecorator, IClosingDecorator
{
    public void ExecuteOperation(IPluginFileManagement automationModuleFileManagement, string inputPath)
    {
        Application.Current.Shutdown();
    }
}

/*
 * Contract for one operation that receives the plugin file management service and an input path.
 */
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.Helper.Decorators
{
    public interface IClosingDecorator
    {
        void ExecuteOperation(IPluginFileManagement automationModuleFileManagement, string inputPath);
    }
}

/*
 * Prepares one processor run and builds its window. Execute must come before GetWindow: it
 * initializes the file management with the process context, may replace the shared input path, and
 * hands the processor id to the window factory and the favourite script manager. GetWindow keeps
 * the window it creates, so that Cancel can close it.
 */
namespace AutomationModule.Processors.Automation
{
    using System;
    using System.Windows;
    using AutomationModule.Helper.FavoriteScriptExecution;
    using AutomationModule.WindowFactories;
    using Nordeno.PluginSystem.Plugin;
    using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

    /// <summary>
    /// The operation of one processor: it takes the scene that the host hands in, then opens the window that the processor id asks for.
    /// </summary>
    public class AutomationModuleOperation : IAutomationModuleOperation
    {
        private readonly IStartWindowFactory _startWindowFactory;
        private readonly IFavoriteScriptManager _favoriteScriptManager;
        private readonly IProcessorContext _processorContext;
        private readonly Lazy<IProcessContext> _processContext;
        private readonly IPluginFileManagement _pluginFileManagement;
        private Window _window;

        public AutomationModuleOperation(
            IStartWindowFactory startWindowFactory,
            IFavoriteScriptManager favoriteScriptManager,
            IProcessorContext processorContext,
            Lazy<IProcessContext> processContext,
            IPluginFileManagement pluginFileManagement)
        {
            _startWindowFactory = startWindowFactory;
            _favoriteScriptManager = favoriteScriptManager;
            _processorContext = processorContext;
            _processContext = processContext;
            _pluginFileManagement = pluginFileManagement;
        }

        public void Execute()
        {
            // The process context stays lazy here; it is passed on, not read.
            _pluginFileManagement.Initialize(_processContext);
            // Constants.InputPath is static and is read later, for example by the closing
            // decorators of the script list window. A null input file keeps the previous path.
            Constants.InputPath = _pluginFileManagement.GetInputFile() ?? Constants.InputPath;
            _startWindowFactory.Initialize(_processorContext.ProcessorId);
            _favoriteScriptManager.Initialize(_processorContext.ProcessorId);
        }

        public Window GetWindow()
        {
            _window = _startWindowFactory.Create(_processContext);
            return _window;
        }

        public void Cancel()
        {
            // Before GetWindow, or after it returned null, there is no window, and Cancel does
            // nothing.
            _window?.Close();
        }
    }
}

namespace AutomationModule.Processors.Automation
{
    using System;
    using System.Windows;
    using AutomationModule.Helper.FavoriteScriptExecution;
    using AutomationModule.WindowFactories;
    using Nordeno.PluginSystem.Plugin;

    /// <summary>
    /// The operation of one processor: it opens the window that the processor id asks for.
    /// </summary>
    public class AutomationModuleOperation : IAutomationModuleOperation
    {
        private readonly IStartWindowFactory _startWindowFactory;
        private readonly IFavoriteScriptManager _favoriteScriptManager;
        private readonly IProcessorContext _processorContext;
        private readonly Lazy<IProcessContext> _processContext;
        private Window _window;

        public AutomationModuleOperation(
            IStartWindowFactory startWindowFactory,
            IFavoriteScriptManager favoriteScriptManager,
            IProcessorContext processorContext,
            Lazy<IProcessContext> processContext)
        {
            _startWindowFactory = startWindowFactory;
            _favoriteScriptManager = favoriteScriptManager;
            _processorContext = processorContext;
            _processContext = processContext;
        }

        public void Execute()
        {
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
            _window?.Close();
        }
    }
}

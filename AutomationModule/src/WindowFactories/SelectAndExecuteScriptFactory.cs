/*
 * Builds the select-and-execute-script window and keeps one instance of it. While that window is
 * loaded, each call returns the same window. Otherwise a new window is built around a fresh view
 * model, and both get the same lazy process context, so the context is not evaluated here. The
 * injected repository, logger and manage-scripts factory go to the view model, and the file
 * management goes to the view.
 */
using System;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper.Decorators;
using AutomationModule.ViewModels;
using AutomationModule.Views.NewViews;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.WindowFactories
{
    public class SelectAndExecuteScriptFactory : ISelectAndExecuteScriptFactory
    {
        /// <summary>
        /// Holds the most recently created window. It is replaced on the next Create once that
        /// window is no longer loaded.
        /// </summary>
        private SelectAndExecuteScript _selectAndExecuteScript;
        private readonly IImportedScriptRepository _scriptRepository;
        private readonly IPluginLogger _logger;
        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly IManageScriptsFactory _manageScriptsFactory;

        public SelectAndExecuteScriptFactory(
            IImportedScriptRepository scriptRepository,
            IPluginLogger logger,
            IPluginFileManagement automationModuleFileManagement,
            IManageScriptsFactory manageScriptsFactory)
        {
            _scriptRepository = scriptRepository;
            _automationModuleFileManagement = automationModuleFileManagement;
            _manageScriptsFactory = manageScriptsFactory;
            _logger = logger;
        }

        public SelectAndExecuteScript Create(Lazy<IProcessContext> processContext)
        {
            // IsLoaded is false both before the window is shown and after it is closed. Two Create
            // calls made before the first window is shown therefore build two separate windows.
            if (_selectAndExecuteScript != null && _selectAndExecuteScript.IsLoaded)
            {
                return _selectAndExecuteScript;
            }

            var viewModel = new SelectAndExecuteScriptViewModel(_scriptRepository, _logger, _manageScriptsFactory, processContext);
            // The view model is attached as DataContext when the window is constructed, so
            // bindings resolve against it from the first layout.
            _selectAndExecuteScript = new SelectAndExecuteScript(_logger, _automationModuleFileManagement, processContext)
            {
                DataContext = viewModel,
            };

            return _selectAndExecuteScript;
        }
    }
}

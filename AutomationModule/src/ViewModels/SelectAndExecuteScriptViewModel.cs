/*
 * Holds the up-to-date imported scripts for a picker and opens the script management window for a
 * picked script name. The list is loaded once, blocking, in the constructor and is not refreshed
 * afterwards.
 */
using System;
using System.Collections.ObjectModel;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Util;
using AutomationModule.WindowFactories;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;

namespace AutomationModule.ViewModels
{
    /// <summary>
    /// The imported scripts to pick from; picking one opens it in the script management window.
    /// </summary>
    public class SelectAndExecuteScriptViewModel : BindableBase
    {
        readonly IPluginLogger _logger;
        readonly IManageScriptsFactory _manageScriptsFactory;
        readonly Lazy<IProcessContext> _processContext;

        public ObservableCollection<ScriptDescription> Scripts { get; }

        public RelayCommand<string> OpenScriptCommand { get; }

        public SelectAndExecuteScriptViewModel(IImportedScriptRepository scriptRepository, IPluginLogger logger, IManageScriptsFactory manageScriptsFactory, Lazy<IProcessContext> processContext)
        {
            _logger = logger;
            _manageScriptsFactory = manageScriptsFactory;
            _processContext = processContext;
            // Blocks the constructing thread until the repository returns.
            Scripts = new ObservableCollection<ScriptDescription>(scriptRepository.GetUpToDateScriptDescriptions().GetAwaiter().GetResult());
            OpenScriptCommand = new RelayCommand<string>(OpenScript);
        }

        void OpenScript(string scriptName)
        {
            _logger.Info($"Opening the script {scriptName}");
            // Show is not modal, so each pick opens another window. The lazy process context is
            // passed on unread.
            _manageScriptsFactory.Create(_processContext, scriptName).Show();
        }
    }
}

/*
 * Builds the script management window together with its view model, and reuses the window while it
 * stays loaded. The constructor stores thirteen services. Create feeds all of them, plus an
 * optional script name, into a new ManageScriptsViewModel. It then creates the ManageScripts view
 * with the file management service, the lazy process context and the logger, and sets the view
 * model as its DataContext. The view model therefore only exists alongside its window, and a new
 * one is made each time the window is rebuilt.
 */
using System;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.Licensing;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.ViewModels;
using AutomationModule.Views.NewViews;

namespace AutomationModule.WindowFactories
{
    public class ManageScriptsFactory : IManageScriptsFactory
    {
        /// <summary>
        /// This service and the logger are the only ones handed to both the view model and the
        /// window.
        /// </summary>
        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly IImportedScriptRepository _scriptRepository;
        private readonly IPluginLogger _log;
        private readonly ISchemaDataAnalysis _schemaDataAnalysis;
        private readonly ISharedData _sharedData;
        private readonly IUserNotification _userNotification;
        private readonly IImportScriptSettingsRepository _scriptUserSettingsRepository;
        private readonly IImportScriptPackageFactory _importScriptPackageFactory;
        private readonly ISchemaManagerFactory _schemaManagerFactory;
        private readonly IParameterSchemaRepository _parameterSchemaRepository;
        private readonly ILicenseCheckerFactory _licenseCheckerFactory;
        private readonly IMessageDialogFactory _messageDialogFactory;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Cached window; only a loaded instance is reused.
        /// </summary>
        private ManageScripts _manageScripts;

        public ManageScriptsFactory(
            IPluginFileManagement automationModuleFileManagement,
            IPluginLogger log,
            IImportScriptPackageFactory importScriptPackageFactory,
            IImportedScriptRepository scriptRepository,
            ISchemaManagerFactory schemaManagerFactory,
            IUserNotification userNotification,
            ISharedData sharedData,
            IImportScriptSettingsRepository scriptUserSettingsRepository,
            ISchemaDataAnalysis schemaDataAnalysis,
            IParameterSchemaRepository parameterSchemaRepository,
            ILicenseCheckerFactory licenseCheckerFactory,
            IMessageDialogFactory messageDialogFactory,
            IConfiguration configuration)
        {
            _licenseCheckerFactory = licenseCheckerFactory;
            _messageDialogFactory = messageDialogFactory;
            _configuration = configuration;
            _schemaManagerFactory = schemaManagerFactory;
            _scriptUserSettingsRepository = scriptUserSettingsRepository;
            _scriptRepository = scriptRepository;
            _userNotification = userNotification;
            _schemaDataAnalysis = schemaDataAnalysis;
            _parameterSchemaRepository = parameterSchemaRepository;
            _sharedData = sharedData;
            _log = log;
            _importScriptPackageFactory = importScriptPackageFactory;
            _automationModuleFileManagement = automationModuleFileManagement;
        }

        /// <summary>
        /// scriptName defaults to null and is handed only to a newly built view model. If a loaded
        /// window is cached, both scriptName and processContext from this call are ignored, and the
        /// existing window keeps its earlier values.
        /// </summary>
        public ManageScripts Create(Lazy<IProcessContext> processContext, string scriptName = null)
        {
            if (_manageScripts != null
             && _manageScripts.IsLoaded)
            {
                return _manageScripts;
            }

            // The view model is built first so it can be assigned in the object initializer; that
            // assignment runs right after the ManageScripts constructor finishes.
            var manageScriptsViewModel = new ManageScriptsViewModel(
                _automationModuleFileManagement,
                _log,
                _importScriptPackageFactory,
                _scriptRepository,
                _schemaManagerFactory,
                _userNotification,
                _sharedData,
                _scriptUserSettingsRepository,
                _schemaDataAnalysis,
                _parameterSchemaRepository,
                _licenseCheckerFactory,
                _messageDialogFactory,
                _configuration,
                scriptName);

            // Replaces the cache even when an earlier, unloaded window exists.
            _manageScripts = new ManageScripts(_automationModuleFileManagement, processContext, _log)
            {
                DataContext = manageScriptsViewModel,
            };

            return _manageScripts;
        }
    }
}

/*
 * Creates the script administration window and reuses one instance of it while that window is
 * loaded. The constructor only stores the fifteen injected services. Create passes them, together
 * with the caller's lazy process context, to the window's constructor. The window is cached in a
 * mutable field, so reuse only happens across calls on the same factory object. Repeated Create
 * calls while the window is loaded return that same object.
 */
using System;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.Licensing;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.Helper.UiSync;
using AutomationModule.Views;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.WindowFactories
{
    public class AdministratePythonScriptsFactory : IAdministratePythonScriptsFactory
    {
        private readonly IImportedScriptRepository _scriptRepository;
        private readonly IPluginLogger _pluginLogger;
        private readonly IConfiguration _configuration;
        private readonly IPluginFileManagement _pluginFileManagement;
        private readonly ISchemaManagerFactory _schemaManagerFactory;
        private readonly IImportScriptPackageFactory _importScriptPackageFactory;
        private readonly ISyncer _syncer;
        private readonly ISharedData _sharedData;
        private readonly IUserNotification _userNotification;
        private readonly ILicenseCheckerFactory _licenseCheckerFactory;
        private readonly IImportScriptSettingsRepository _importScriptSettingsRepository;
        private readonly IParameterSchemaRepository _parameterSchemaRepository;
        private readonly IProfilesRepository _profilesRepository;
        private readonly IMessageDialogFactory _messageDialogFactory;

        /// <summary>
        /// Holds the last window handed out. It is null until the first Create call and is replaced
        /// whenever a call finds it not loaded.
        /// </summary>
        private AdministratePythonScripts administratePythonScripts;
        /// <summary>
        /// Another factory, forwarded unchanged to the window's constructor.
        /// </summary>
        private readonly IScriptParametersFactory _scriptParametersFactory;

        public AdministratePythonScriptsFactory(
            IImportedScriptRepository scriptRepository,
            IPluginLogger pluginLogger,
            IConfiguration configuration,
            IPluginFileManagement pluginFileManagement,
            ISchemaManagerFactory schemaManagerFactory,
            IImportScriptPackageFactory importScriptPackageFactory,
            ISyncer syncer,
            IUserNotification userNotification,
            ILicenseCheckerFactory licenseCheckerFactory,
            IImportScriptSettingsRepository importScriptSettingsRepository,
            IParameterSchemaRepository parameterSchemaRepository,
            IProfilesRepository profilesRepository,
            IMessageDialogFactory messageDialogFactory, 
            IScriptParametersFactory scriptParametersFactory,
            ISharedData sharedData)
        {
            _scriptRepository = scriptRepository;
            _pluginLogger = pluginLogger;
            _configuration = configuration;
            _pluginFileManagement = pluginFileManagement;
            _schemaManagerFactory = schemaManagerFactory;
            _importScriptPackageFactory = importScriptPackageFactory;
            _syncer = syncer;
            _userNotification = userNotification;
            _licenseCheckerFactory = licenseCheckerFactory;
            _importScriptSettingsRepository = importScriptSettingsRepository;
            _parameterSchemaRepository = parameterSchemaRepository;
            _profilesRepository = profilesRepository;
            _messageDialogFactory = messageDialogFactory;
            _scriptParametersFactory = scriptParametersFactory;
            _sharedData = sharedData;
        }

        /// <summary>
        /// Returns the cached window only if it exists and reports IsLoaded; otherwise it builds a
        /// fresh one. When the cached window is returned, the processContext passed in this call is
        /// ignored, so a caller cannot switch context on an open window. The Lazy is forwarded
        /// without reading Value, so creating the window does not itself create the process
        /// context.
        /// </summary>
        public AdministratePythonScripts Create(Lazy<IProcessContext> processContext)
        {
            // A window that was created but is not loaded fails this test, so two Create calls
            // made before the first window loads yield two distinct windows.
            if (administratePythonScripts != null
             && administratePythonScripts.IsLoaded)
            {
                return administratePythonScripts;
            }

            // Overwrites the cache; any previous instance is no longer referenced here.
            administratePythonScripts = new AdministratePythonScripts(
                _scriptRepository,
                _pluginLogger,
                _configuration,
                processContext,
                _scriptParametersFactory,
                _pluginFileManagement,
                _schemaManagerFactory,
                _importScriptPackageFactory,
                _syncer,
                _userNotification,
                _importScriptSettingsRepository,
                _licenseCheckerFactory,
                _parameterSchemaRepository,
                _profilesRepository,
                _messageDialogFactory,
                _sharedData);

            return administratePythonScripts;
        }
    }
}

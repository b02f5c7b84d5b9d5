/*
 * Provides the profile selection window, reusing the previous instance while it is loaded.
 * Otherwise it creates a new one from the seven injected services and the caller's lazy process
 * context. The cached instance lives in a mutable field, so reuse only happens across calls on the
 * same factory object.
 */
using System;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.FavoriteScriptExecution;
using AutomationModule.Views;

namespace AutomationModule.WindowFactories
{
    public class ProfileSelectionFactory : IProfileSelectionFactory
    {
        private readonly IFavoriteScriptExecutor _favoriteScriptExecutor;
        /// <summary>
        /// Null until the first Create call; after that it holds the latest window, whether loaded
        /// or not.
        /// </summary>
        private ProfileSelection _profileSelection;
        private readonly ISharedData _sharedData;
        private readonly IFavoriteScriptManager _favoriteScriptManager;
        private readonly IUserNotification _userNotification;
        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly IProfilesRepository _profilesRepository;
        private readonly IPluginLogger _pluginLogger;

        public ProfileSelectionFactory(
            IFavoriteScriptExecutor favoriteScriptExecutor,
            ISharedData sharedData,
            IFavoriteScriptManager favoriteScriptManager,
            IUserNotification userNotification,
            IPluginFileManagement pluginFileManagement,
            IProfilesRepository profilesRepository,
            IPluginLogger pluginLogger)
        {
            _favoriteScriptExecutor = favoriteScriptExecutor;
            _sharedData = sharedData;
            _favoriteScriptManager = favoriteScriptManager;
            _userNotification = userNotification;
            _automationModuleFileManagement = pluginFileManagement;
            _profilesRepository = profilesRepository;
            _pluginLogger = pluginLogger;
        }

        /// <summary>
        /// When a loaded window is returned, lazProcessContext from this call is not used. The Lazy
        /// is passed on without reading Value here, so building the window does not force the
        /// process context to be created.
        /// </summary>
        public ProfileSelection Create(Lazy<IProcessContext> lazProcessContext)
        {
            if (_profileSelection != null
             && _profileSelection.IsLoaded)
            {
                return _profileSelection;
            }

            // The argument order follows the ProfileSelection constructor, which takes the process
            // context after the repository and before the logger.
            _profileSelection = new ProfileSelection(
                _favoriteScriptExecutor,
                _sharedData,
                _favoriteScriptManager,
                _userNotification,
                _automationModuleFileManagement,
                _profilesRepository,
                lazProcessContext,
                _pluginLogger);
            return _profileSelection;
        }
    }
}

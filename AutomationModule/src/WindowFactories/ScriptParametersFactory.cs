/*
 * Creates the script parameters window, either from a schema manager supplied by the caller or by
 * loading the parameter schema for a script id from the repository. Both Create overloads share
 * one cached window field. Whichever overload runs while that window is loaded returns it and
 * skips all of its own work. The id-based path blocks on two asynchronous calls, reading the
 * stored schema and then parsing it into a schema manager. It then records the id in shared data
 * and builds the window with the same services as the other overload.
 */
using System;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.CommandExecution;
using AutomationModule.Helper.ScriptManagement;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.Views;

namespace AutomationModule.WindowFactories
{
    public class ScriptParametersFactory : IScriptParametersFactory
    {
        private readonly ISchemaDataAnalysis _schemaDataAnalysis;
        private readonly ISharedData _sharedData;
        private readonly IUserNotification _userNotification;
        private readonly ISaveProfileAsFactory _saveProfileAsFactory;
        private readonly IMessageDialogFactory _messageDialogFactory;
        private readonly IProfilesRepository _profilesRepository;
        private readonly IPluginLogger _logger;
        private readonly IImportedScriptRepository _scriptRepository;
        private readonly IScriptExecutor _scriptExecutor;
        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly IResultNotification _resultNotification;
        private readonly IScriptOutputReporter _scriptOutputReporter;
        private readonly IFileAndFolderOpening _fileAndFolderOpening;
        /// <summary>
        /// Shared by both overloads; a loaded window built by either is returned by either.
        /// </summary>
        private ScriptParameters _scriptParameters;
        /// <summary>
        /// This repository and the schema manager factory are used only by the id-based overload.
        /// </summary>
        private readonly IParameterSchemaRepository _parameterSchemaRepository;
        private readonly ISchemaManagerFactory _schemaManagerFactory;

        public ScriptParametersFactory(
            ISchemaDataAnalysis schemaDataAnalysis,
            ISharedData sharedData,
            ISaveProfileAsFactory saveProfileAsFactory,
            IUserNotification userNotification,
            IProfilesRepository profilesRepository,
            IMessageDialogFactory messageDialogFactory,
            IPluginLogger logger,
            IImportedScriptRepository scriptRepository,
            IScriptExecutor scriptExecutor,
            IPluginFileManagement automationModuleFileManagement,
            IResultNotification resultNotification,
            IScriptOutputReporter scriptOutputReporter,
            IFileAndFolderOpening fileAndFolderOpening,
            IParameterSchemaRepository parameterSchemaRepository,
            ISchemaManagerFactory schemaManagerFactory)
        {
            _schemaDataAnalysis = schemaDataAnalysis;
            _saveProfileAsFactory = saveProfileAsFactory;
            _messageDialogFactory = messageDialogFactory;
            _sharedData = sharedData;
            _userNotification = userNotification;
            _profilesRepository = profilesRepository;
            _logger = logger;
            _scriptRepository = scriptRepository;
            _scriptExecutor = scriptExecutor;
            _automationModuleFileManagement = automationModuleFileManagement;
            _resultNotification = resultNotification;
            _scriptOutputReporter = scriptOutputReporter;
            _fileAndFolderOpening = fileAndFolderOpening;
            _parameterSchemaRepository = parameterSchemaRepository;
            _schemaManagerFactory = schemaManagerFactory;
        }

        /// <summary>
        /// Uses the given schemaManager as is and leaves _sharedData.DataBaseId untouched, unlike
        /// the id-based overload.
        /// </summary>
        public ScriptParameters Create(ISchemaManager schemaManager, Lazy<IProcessContext> lazyProcessContext)
        {
            if (_scriptParameters != null
             && _scriptParameters.IsLoaded)
            {
                return _scriptParameters;
            }

            _scriptParameters = new ScriptParameters(
                schemaManager,
                _schemaDataAnalysis,
                _saveProfileAsFactory,
                _sharedData,
                _userNotification,
                _profilesRepository,
                _messageDialogFactory,
                _logger,
                _scriptRepository,
                _scriptExecutor,
                _automationModuleFileManagement,
                _resultNotification,
                _scriptOutputReporter,
                _fileAndFolderOpening,
                lazyProcessContext);

            return _scriptParameters;
        }

        /// <summary>
        /// If a loaded window exists, it is returned even when it was built for another scriptId,
        /// and in that case DataBaseId is not updated.
        /// </summary>
        public ScriptParameters Create(long scriptId, Lazy<IProcessContext> lazyProcessContext)
        {
            if (_scriptParameters != null
                && _scriptParameters.IsLoaded)
            {
                return _scriptParameters;
            }

            // GetAwaiter().GetResult() waits synchronously on the calling thread and rethrows the
            // task's original exception rather than wrapping it in an AggregateException.
            var parameterSchemaEntity = _parameterSchemaRepository.GetParameterSchemaToImport(scriptId)
                                                                  .GetAwaiter().GetResult();
            // Builds the schema manager from the stored entity's Content, waiting synchronously
            // like the read above.
            var schemaManager = _schemaManagerFactory.CreateFromFileContent(
                parameterSchemaEntity.Content, 
                false).GetAwaiter().GetResult();
            // Loading and parsing happen before the shared id is written. If either throws,
            // DataBaseId keeps its previous value and no window is cached.
            _sharedData.DataBaseId = scriptId;

            // Apart from where the schema manager comes from, this construction matches the other
            // overload argument for argument.
            _scriptParameters = new ScriptParameters(
                schemaManager,
                _schemaDataAnalysis,
                _saveProfileAsFactory,
                _sharedData,
                _userNotification,
                _profilesRepository,
                _messageDialogFactory,
                _logger,
                _scriptRepository,
                _scriptExecutor,
                _automationModuleFileManagement,
                _resultNotification,
                _scriptOutputReporter,
                _fileAndFolderOpening,
                lazyProcessContext);

            return _scriptParameters;
        }
    }
}

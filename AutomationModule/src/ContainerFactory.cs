/*
 * Builds the module's dependency injection container. Create first prepares the user data and
 * script folders and moves a legacy context file to its current location. It may then start
 * building the versioned storage in the background, and hands Container.Create a configuration
 * callback and the log file path. The callback, built by GetConfigureServices, registers a
 * configuration object and the services, all but one as singletons. It reads the static fields
 * that Create sets, so Create must assign them before the callback runs. Storage creation overlaps
 * with container setup and is waited on only inside the callback, which falls back to a default
 * storage when no database was requested.
 */
namespace AutomationModule
{
    using AutomationModule.ContextHelp.VersionedDb;
    using AutomationModule.Helper;
    using AutomationModule.Helper.ActionManagement;
    using AutomationModule.Helper.CommandExecution;
    using AutomationModule.Helper.Decorators;
    using AutomationModule.Helper.FavoriteScriptExecution;
    using AutomationModule.Helper.Licensing;
    using AutomationModule.Helper.PackageManagement;
    using AutomationModule.Helper.SchemaManagement;
    using AutomationModule.Helper.ScriptManagement;
    using AutomationModule.Helper.UiSync;
    using AutomationModule.Processors;
    using AutomationModule.Processors.Automation;
    using AutomationModule.WindowFactories;
    using Nordeno.PluginSystem.Plugin.Helper;
    using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using log4net;
    using AutomationModule.ContextHelp.VersionedDb._4.Repositories;

    public static class ContainerFactory
    {
        /// <summary>
        /// Created on first read, which happens when the configuration callback registers the
        /// logger.
        /// </summary>
        private static readonly Lazy<ILog> _log = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        /// <summary>
        /// Computed once when the type initializes, so every container built in the same process
        /// uses the same timestamped log file name.
        /// </summary>
        private static readonly string _timestring = DateTime.Now.ToString(AppConstants.Timestring);

        /// <summary>
        /// Pending storage creation started by Create, or null when no database was requested; the
        /// configuration callback blocks on it.
        /// </summary>
        private static Task<AutomationModuleStorageV4> _storage;

        /// <summary>
        /// File management passed to Create and kept for the callback; null means the default
        /// PluginFileManagement is registered instead.
        /// </summary>
        private static IPluginFileManagement _automationModuleFileManagement;

        /// <summary>
        /// Moves the legacy context file only when it exists and the current file does not, so an
        /// existing current file is never overwritten and the legacy file stays where it is in that
        /// case.
        /// </summary>
        private static void MoveBistContext()
        {
            var legacyContextFile = Environment.ExpandEnvironmentVariables(AppConstants.BistContextEnvironmentPath);
            var contextFile = Environment.ExpandEnvironmentVariables(AppConstants.ContextPath);

            if (File.Exists(legacyContextFile) && !File.Exists(contextFile))
            {
                File.Move(legacyContextFile, contextFile);
            }
        }

        /// <summary>
        /// creates the dependency injection container
        /// </summary>
        /// <param name="automationModuleFileManagement"> Filemanagement for the project call.</param>
        public static Container Create(bool databaseNeeded, IPluginFileManagement automationModuleFileManagement = null)
        {
            // Directory.CreateDirectory does nothing when the folder already exists, so repeated
            // Create calls leave existing folders untouched.
            Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(AppConstants.UserDataPath));
            Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(AppConstants.TempScriptExecutionPath));
            // Must run before the storage creation below, which is given the current context path
            // and would otherwise not see a file still sitting at the legacy location.
            MoveBistContext();
            // Stored statically because the callback reads it later; each Create call replaces the
            // value left by the previous one.
            _automationModuleFileManagement = automationModuleFileManagement;
            var contextFile = Environment.ExpandEnvironmentVariables(AppConstants.ContextPath);

            // only create the database when it is specifically needed
            // delay the creation to reduce the duration of the plugin creation if it is not needed
            _storage = databaseNeeded
                ? AutomationModuleStorageV4.Create(new EmbeddedSources(), contextFile)
                : null;
            // The callback is passed unexecuted, so it reads _storage and
            // _automationModuleFileManagement with whatever values they hold when Container.Create
            // invokes it.
            return Container.Create(GetConfigureServices(), AppConstants.LoggingPath + _timestring + AppConstants.LogFileFormat, typeof(ContainerFactory).Assembly);
        }

        /// <summary>
        /// configure services
        /// </summary>
        private static Action<Container> GetConfigureServices()
        {
            // Everything inside runs when the container invokes the callback, not when
            // GetConfigureServices returns.
            return (container) =>
            {
                // Manuals are looked up in a folder next to the module's assembly, not under the
                // user data folder.
                var manualFolder = Path.Combine(Path.GetDirectoryName(typeof(ContainerFactory).Assembly.Location), AppConstants.Manuals);
                var resultFolder = Environment.ExpandEnvironmentVariables(AppConstants.TempScriptExecutionPath);
                var importScriptFolder = Environment.ExpandEnvironmentVariables(AppConstants.DefaultDirectoryPath);
                // resultFolder is the same temp path Create already made, so this call normally
                // finds it present; the import folder is created only here.
                Directory.CreateDirectory(resultFolder);
                Directory.CreateDirectory(importScriptFolder);

                var assemblyPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Example: with the assembly under C:\Plugins\Module, GetPathRoot returns C:\ and
                // the Python environment constant is appended directly, so the check looks on the
                // root of that drive; a missing file makes UseOldUi true.
                var isOldApplication = !File.Exists(Path.GetPathRoot(assemblyPath) + AppConstants.PythonEnvironmentPath);

                container.AddSingleton<IConfiguration>(new Configuration
                {
                    PathOfLogFile = Environment.ExpandEnvironmentVariables(AppConstants.LoggingPath + _timestring + AppConstants.LogFileFormat),
                    CertificateThumbprints = new[] { AppConstants.CertificateThumbprintDebug, AppConstants.CertificateThumbprintRelease, AppConstants.CertificateThumbprintReleaseV2 },
                    ImportScriptDefaultDirectory = importScriptFolder,
                    WorkingDirectory = Path.GetDirectoryName(typeof(ContainerFactory).Assembly.Location),
                    UserDataDirectory = Environment.ExpandEnvironmentVariables(AppConstants.UserDataPath),
                    TempScriptExecution = resultFolder,
                    ExpectedCondaVersion = AppConstants.ExpectedCondaVersion,
                    ModifyStorageLocation = false,
                    ManualLocation = manualFolder,
                    AboutLicenseAgreement = assemblyPath + AppConstants.LicenseAgreementFile,
                    AboutThirdPartyLicenses = assemblyPath + AppConstants.ThirdPartyLicencesFile,
                    UseOldUi = isOldApplication,
                });
                container.AddSingleton<IPackageExtractor, PackageExtractor>();
                container.AddSingleton<IPackageValidator, PackageValidator>();
                container.AddSingleton<ICmdCreator, CmdCreator>();
                container.AddSingleton<ICmdExecutor, CmdExecutor>();
                container.AddSingleton<IScriptExecutor, ScriptExecutor>();
                // The Lazy defers container.Resolve until Value is first read, so the factory can
                // be registered further down, and consumers can take it without resolving it
                // during their own construction.
                container.AddSingleton<Lazy<IAdministratePythonScriptsFactory>>(new Lazy<IAdministratePythonScriptsFactory>(container.Resolve<IAdministratePythonScriptsFactory>));
                container.AddSingleton<ISharedData, SharedData>();
                container.AddSingleton<IFileCopyDecorator, FileCopyDecorator>();
                container.AddSingleton<ICloseFullApplicationDecorator, CloseFullApplicationDecorator>();
                // A file management instance passed to Create takes precedence over the default
                // implementation.
                if (_automationModuleFileManagement != null)
                {
                    container.AddSingleton<IPluginFileManagement>(_automationModuleFileManagement);
                }
                else
                {
                    container.AddSingleton<IPluginFileManagement, PluginFileManagement>();
                }

                container.AddSingleton<ISelectAndExecuteScriptFactory, SelectAndExecuteScriptFactory>();
                container.AddSingleton<IManageScriptsFactory, ManageScriptsFactory>();
                // The only registration in this list that is scoped rather than singleton.
                container.AddScoped<IAutomationModuleOperation, AutomationModuleOperation>();
                container.AddSingleton<ISchemaManagerFactory, SchemaManagerFactory>();
                container.AddSingleton<ISchemaContentValidator, SchemaContentValidator>();
                container.AddSingleton<ISchemaDataAnalysis, SchemaDataAnalysis>();
                container.AddSingleton<IAdministratePythonScriptsFactory, AdministratePythonScriptsFactory>();
                container.AddSingleton<IScriptParametersFactory, ScriptParametersFactory>();
                // Reading Value here creates the logger, and that one instance is registered for
                // the whole container.
                container.AddSingleton(_log.Value);
                container.AddSingleton<IImportPythonScriptStatusFactory, ImportPythonScriptStatusFactory>();
                container.AddSingleton<IImportScriptPackageFactory, ImportScriptPackageFactory>();
                container.AddSingleton<IFileManagement, FileManagement>();
                container.AddSingleton<IUserNotification, UserNotification>();
                container.AddSingleton<IResultNotification, ResultNotification>();
                container.AddSingleton<IStartWindowFactory, StartWindowFactory>();
                container.AddSingleton<IAboutWindowFactory, AboutWindowFactory>();
                container.AddSingleton<ISyncer, Syncer>();
                container.AddSingleton<IToast, Toast>();
                container.AddSingleton<IFavoriteScriptManager, FavoriteScriptManager>();
                container.AddSingleton<IFavoriteScriptExecutor, FavoriteScriptExecutor>();
                container.AddSingleton<IScriptPreparation, ScriptPreparation>();
                container.AddSingleton<ILicenseCheckerFactory, LicenseCheckerFactory>();
                container.AddSingleton<IScriptOutputFiltering, ScriptOutputFiltering>();
                container.AddSingleton<IScriptOutputReporter, ScriptOutputReporter>();
                container.AddSingleton<IRealtimeCmdExecutor, RealtimeCmdExecutor>();
                container.AddSingleton<IFileAndFolderOpening, FileAndFolderOpening>();
                container.AddSingleton<IImportedScriptRepository, ImportedScriptRepository>();
                container.AddSingleton<IImportScriptSettingsRepository, ImportScriptSettingsRepository>();
                container.AddSingleton<IParameterSchemaRepository, ParameterSchemaRepository>();
                container.AddSingleton<IProfilesRepository, ProfilesRepository>();
                container.AddSingleton<IProfileSelectionFactory, ProfileSelectionFactory>();
                container.AddSingleton<ISaveProfileAsFactory, SaveProfileAsFactory>();
                container.AddSingleton<IMessageDialogFactory, MessageDialogFactory>();

                // Blocks the calling thread until the background storage creation finishes;
                // GetAwaiter().GetResult() rethrows a failure from that task as its original
                // exception rather than an AggregateException.
                var storage = _storage?.GetAwaiter().GetResult();

                // No database was requested, so a storage built with the flag constructor is
                // registered instead, and the storage type can still be resolved.
                if (storage == null)
                {
                    storage = new AutomationModuleStorageV4(true);
                }
                container.AddSingleton(storage);

            };
        }
    }
}

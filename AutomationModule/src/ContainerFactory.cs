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
        private static readonly Lazy<ILog> _log = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        private static readonly string _timestring = DateTime.Now.ToString(AppConstants.Timestring);

        private static Task<AutomationModuleStorageV4> _storage;

        private static IPluginFileManagement _automationModuleFileManagement;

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
            Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(AppConstants.UserDataPath));
            Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(AppConstants.TempScriptExecutionPath));
            MoveBistContext();
            _automationModuleFileManagement = automationModuleFileManagement;
            var contextFile = Environment.ExpandEnvironmentVariables(AppConstants.ContextPath);

            // only create the database when it is specifically needed
            // delay the creation to reduce the duration of the plugin creation if it is not needed
            _storage = databaseNeeded
                ? AutomationModuleStorageV4.Create(new EmbeddedSources(), contextFile)
                : null;
            return Container.Create(GetConfigureServices(), AppConstants.LoggingPath + _timestring + AppConstants.LogFileFormat, typeof(ContainerFactory).Assembly);
        }

        /// <summary>
        /// configure services
        /// </summary>
        private static Action<Container> GetConfigureServices()
        {
            return (container) =>
            {
                var manualFolder = Path.Combine(Path.GetDirectoryName(typeof(ContainerFactory).Assembly.Location), AppConstants.Manuals);
                var resultFolder = Environment.ExpandEnvironmentVariables(AppConstants.TempScriptExecutionPath);
                var importScriptFolder = Environment.ExpandEnvironmentVariables(AppConstants.DefaultDirectoryPath);
                Directory.CreateDirectory(resultFolder);
                Directory.CreateDirectory(importScriptFolder);

                var assemblyPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                var isOldApplication = !File.Exists(Path.GetPathRoot(assemblyPath) + AppConstants.PythonEnvironmentPath);

                container.AddSingleTon<IConfiguration>(new Configuration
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
                container.AddSingleTon<IPackageExtractor, PackageExtractor>();
                container.AddSingleTon<IPackageValidator, PackageValidator>();
                container.AddSingleTon<ICmdCreator, CmdCreator>();
                container.AddSingleTon<ICmdExecutor, CmdExecutor>();
                container.AddSingleTon<IScriptExecutor, ScriptExecutor>();
                container.AddSingleTon<Lazy<IAdministratePythonScriptsFactory>>(new Lazy<IAdministratePythonScriptsFactory>(container.Resolve<IAdministratePythonScriptsFactory>));
                container.AddSingleTon<ISharedData, SharedData>();
                container.AddSingleTon<IFileCopyDecorator, FileCopyDecorator>();
                container.AddSingleTon<ICloseFullApplicationDecorator, CloseFullApplicationDecorator>();
                if (_automationModuleFileManagement != null)
                {
                    container.AddSingleTon<IPluginFileManagement>(_automationModuleFileManagement);
                }
                else
                {
                    container.AddSingleTon<IPluginFileManagement, PluginFileManagement>();
                }

                container.AddSingleTon<ISelectAndExecuteScriptFactory, SelectAndExecuteScriptFactory>();
                container.AddSingleTon<IManageScriptsFactory, ManageScriptsFactory>();
                container.AddScoped<IAutomationModuleOperation, AutomationModuleOperation>();
                container.AddSingleTon<ISchemaManagerFactory, SchemaManagerFactory>();
                container.AddSingleTon<ISchemaContentValidator, SchemaContentValidator>();
                container.AddSingleTon<ISchemaDataAnalysis, SchemaDataAnalysis>();
                container.AddSingleTon<IAdministratePythonScriptsFactory, AdministratePythonScriptsFactory>();
                container.AddSingleTon<IScriptParametersFactory, ScriptParametersFactory>();
                container.AddSingleTon(_log.Value);
                container.AddSingleTon<IImportPythonScriptStatusFactory, ImportPythonScriptStatusFactory>();
                container.AddSingleTon<IImportScriptPackageFactory, ImportScriptPackageFactory>();
                container.AddSingleTon<IFileManagement, FileManagement>();
                container.AddSingleTon<IUserNotification, UserNotification>();
                container.AddSingleTon<IResultNotification, ResultNotification>();
                container.AddSingleTon<IStartWindowFactory, StartWindowFactory>();
                container.AddSingleTon<IAboutWindowFactory, AboutWindowFactory>();
                container.AddSingleTon<ISyncer, Syncer>();
                container.AddSingleTon<IToast, Toast>();
                container.AddSingleTon<IFavoriteScriptManager, FavoriteScriptManager>();
                container.AddSingleTon<IFavoriteScriptExecutor, FavoriteScriptExecutor>();
                container.AddSingleTon<IScriptPreparation, ScriptPreparation>();
                container.AddSingleTon<ILicenseCheckerFactory, LicenseCheckerFactory>();
                container.AddSingleTon<IScriptOutputFiltering, ScriptOutputFiltering>();
                container.AddSingleTon<IScriptOutputReporter, ScriptOutputReporter>();
                container.AddSingleTon<IRealtimeCmdExecutor, RealtimeCmdExecutor>();
                container.AddSingleTon<IFileAndFolderOpening, FileAndFolderOpening>();
                container.AddSingleTon<IImportedScriptRepository, ImportedScriptRepository>();
                container.AddSingleTon<IImportScriptSettingsRepository, ImportScriptSettingsRepository>();
                container.AddSingleTon<IParameterSchemaRepository, ParameterSchemaRepository>();
                container.AddSingleTon<IProfilesRepository, ProfilesRepository>();
                container.AddSingleTon<IProfileSelectionFactory, ProfileSelectionFactory>();
                container.AddSingleTon<ISaveProfileAsFactory, SaveProfileAsFactory>();
                container.AddSingleTon<IMessageDialogFactory, MessageDialogFactory>();

                var storage = _storage?.GetAwaiter().GetResult();

                if (storage == null)
                {
                    storage = new AutomationModuleStorageV4(true);
                }
                container.AddSingleTon(storage);

            };
        }
    }
}

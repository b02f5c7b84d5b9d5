/*
 * Backs a script-management view. It loads imported Python scripts from the repository into
 * PythonScripts, imports new packages through a modal dialog, deletes the selected script, and
 * shows the selected script's parameters. A selection flows from SelectedPythonScript through
 * SelectedItemChangedCommand into SelectionChanged, which copies the script's id, name and path
 * into a private PythonScriptViewModel and SharedData, then rebuilds SelectedScriptParameters. An
 * import runs when the dialog closes: the schema is parsed, a database row is inserted, the
 * remaining files are stored, the script is copied into the execution folder and the list is
 * reloaded. Much of the async work is blocked on with GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.Licensing;
using AutomationModule.Helper.Model;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.UserControls;
using AutomationModule.Util;
using AutomationModule.Views;
using AutomationModule.WindowFactories;
using AutomationModule.Helper.ActionManagement;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.ViewModels
{
    public class ManageScriptsViewModel : BindableBase
    {
        /// <summary>
        /// Holds the selected script's name, id and path. SelectionChanged fills it, and
        /// GetParameters reads DataBaseId from it, so the selection must be copied in before
        /// parameters are loaded.
        /// </summary>
        readonly PythonScriptViewModel _scriptViewModel = new PythonScriptViewModel();
        ISchemaDataAnalysis SchemaDataAnalysis { get; }
        ISchemaManagerFactory SchemaManagerFactory { get; }
        IImportedScriptRepository ScriptRepository { get; }
        IImportScriptSettingsRepository ScriptUserSettingsRepository { get; }
        readonly IImportScriptPackageFactory _importScriptPackageFactory;
        readonly IPluginLogger _logger;
        ISharedData SharedData { get; }
        IParameterSchemaRepository ParameterSchemaRepository { get; }
        IUserNotification UserNotification { get; }
        readonly ILicenseCheckerFactory _licenseCheckerFactory;
        readonly IMessageDialogFactory _messageDialogFactory;
        readonly IConfiguration _configuration;
        /// <summary>
        /// Kept in a field because the Closed handler reads the import statuses and the
        /// ImportRequested flag from this same dialog.
        /// </summary>
        ImportPythonScriptPackage _importScriptForm;
        /// <summary>
        /// Holds the parameter schema that GetParameters parsed most recently.
        /// </summary>
        SchemaDefinition _schemaDefinition;

        ObservableCollection<PythonScriptParametersModel> _pythonScriptParameters;

        public ObservableCollection<PythonScriptParametersModel> SelectedScriptParameters
        {
            get => _pythonScriptParameters;
            set => SetProperty(ref _pythonScriptParameters, value);
        }


        ObservableCollection<PythonScriptImportsModel> _pythonScripts;
        public ObservableCollection<PythonScriptImportsModel> PythonScripts
        {
            get => _pythonScripts;
            set => SetProperty(ref _pythonScripts, value);
        }

        PythonScriptImportsModel _selectedPythonScript;

        public PythonScriptImportsModel SelectedPythonScript
        {
            get => _selectedPythonScript;
            set
            {
                // SetProperty returns true only when the value changes, so reselecting the same
                // item does not reload parameters. A null selection still executes the command,
                // but SelectionChanged ignores anything that is not a PythonScriptImportsModel.
                if (SetProperty(ref _selectedPythonScript, value))
                    ((ICommand)SelectedItemChangedCommand).Execute(value);
            }
        }

        bool _isEnableScript;

        public bool IsEnableScript
        {
            get => _isEnableScript;
            set => SetProperty(ref _isEnableScript, value);
        }


        public RelayCommand ResetAllCommand { get; private set; }
        public RelayCommand DeleteScriptCommand { get; private set; }
        public RelayCommand LoadScriptFileCommand { get; private set; }
        public RelayCommand LoadScriptFolderCommand { get; private set; }
        public RelayCommand ResetScriptCommand { get; private set; }

        public RelayCommand<object> SelectedItemChangedCommand { get; set; }
        /// <summary>
        /// Is true while no import dialog is open. SelectScripts clears it before showing the
        /// dialog, and the Closed handler sets it again.
        /// </summary>
        bool _isAnotherRequestWindowsOpening = true;
        public ManageScriptsViewModel(IPluginFileManagement automationModuleFileManagement, IPluginLogger log, IImportScriptPackageFactory importScriptPackageFactory, IImportedScriptRepository scriptRepository
        , ISchemaManagerFactory schemaManagerFactory, IUserNotification userNotification, ISharedData sharedData, IImportScriptSettingsRepository scriptUserSettingsRepository
        , ISchemaDataAnalysis schemaDataAnalysis, IParameterSchemaRepository parameterSchemaRepository
        , ILicenseCheckerFactory licenseCheckerFactory, IMessageDialogFactory messageDialogFactory, IConfiguration configuration, string scriptName = null)
        {
            _licenseCheckerFactory = licenseCheckerFactory;
            _messageDialogFactory = messageDialogFactory;
            _configuration = configuration;
            SchemaManagerFactory = schemaManagerFactory;
            ScriptUserSettingsRepository = scriptUserSettingsRepository;
            ScriptRepository = scriptRepository;
            UserNotification = userNotification;
            SchemaDataAnalysis = schemaDataAnalysis;
            ParameterSchemaRepository = parameterSchemaRepository;
            SharedData = sharedData;
            _logger = log;
            _importScriptPackageFactory = importScriptPackageFactory;
            InitCommands();
            // The constructor blocks until the list is loaded so that SetSelectedScript can search
            // PythonScripts. The load runs after InitCommands because selecting a script executes
            // SelectedItemChangedCommand.
            GetScripts().GetAwaiter().GetResult();
            if (scriptName != null)
                SetSelectedScript(scriptName);
        }

        async Task GetScripts()
        {
            // Replaces the whole collection, so bindings get one change notification and every
            // item is a newly built model.
            PythonScripts = await GetPythonScriptsFromDatabase();

        }


        void InitCommands()
        {
            ResetAllCommand = new RelayCommand(ResetView);
            DeleteScriptCommand = new RelayCommand(DeleteScript);
            LoadScriptFileCommand = new RelayCommand(SelectScripts);
            ResetScriptCommand = new RelayCommand(ResetAllData);
            // Adapts the async SelectionChanged to the synchronous RelayCommand through
            // SleepUntilResult.
            SelectedItemChangedCommand = new RelayCommand<object>(s => SelectionChanged(s).SleepUntilResult());

        }


        void ResetAllData()
        {

        }

        async Task<ObservableCollection<PythonScriptImportsModel>> GetPythonScriptsFromDatabase()
        {
            var pythonScripts = new List<PythonScriptImportsModel>();


            // Each favorite tuple maps Item1 to the value and Item2 to the display name, and
            // PriorityId is always 0. The query is deferred, so each ToList below builds fresh
            // model instances for every script.
            var priorities = ScriptUserSetting.GetListOfFavorite().Select(x =>
                new FavoriteScriptModel()
                {
                    PriorityId = 0,
                    PriorityValue = x.Item1,
                    PriorityDisplayName = x.Item2
                });
            // Looks up a single favorite using the fixed argument 1. Its Id is compared against
            // each script's Id below.
            var favoriteScript = await ScriptRepository.GetFavoriteScript(1);
            var scripts = await ScriptRepository.GetUpToDateScriptDescriptions();
            // Null descriptions are skipped. Each script gets exactly one details entry, which is
            // why the other methods read Details[0].
            var scriptsPython = scripts.Where(g => g != null)
                .Select(g => new PythonScriptImportsModel()
                {
                    DatabaseId = g.Id,
                    IsEnable = g.Enabled,
                    ScriptName = g.Name,
                    Priorities = new ObservableCollection<FavoriteScriptModel>(priorities.ToList()),
                    Details = new ObservableCollection<PythonScriptImportDetailsModel>()
                    {
                        new PythonScriptImportDetailsModel()
                        {
                            Id = g.Id,
                            CreatedBy = g.CreatedBy,
                            Description = g.Description,
                            FileName = g.FileName,
                            LinkDocument = g.SourceLink,
                            Version = g.Version,
                            CompatibilityVersion = g.CompatibilityVersion,
                            ImportDate = g.ImportDate,
                            LastRun = g.LastRun,
                            Favorite = new ObservableCollection<FavoriteScriptModel>(priorities.ToList()),
                            FavoriteSelectedItem = favoriteScript == null || favoriteScript.Id != g.Id ? 0 : 1

                        }
                    }
                });
            pythonScripts.AddRange(scriptsPython);
            return new(pythonScripts);
        }


        void SelectScripts()
        {
            // Returns silently while an earlier import dialog has not yet closed.
            if (!_isAnotherRequestWindowsOpening)
                return;
            // Importing requires a Register license. Without one, an error is shown and no dialog
            // is created.
            if (!_licenseCheckerFactory.Create(LicenseCheckerType.Register).HasLicense())
            {
                UserNotification.ReportError(ResourceUtil.Get("AdministratePythonScripts_NoLicense"), ResourceUtil.Get("AutomationModule_ManageStrings_Title_Error"));
                return;
            }

            _importScriptForm = _importScriptPackageFactory.Create();
            // Subscribes before the modal ShowDialog so the handler runs when the window closes.
            // Each call creates a new form and a new subscription.
            _importScriptForm.Closed += SelectImportScriptWindow;
            _isAnotherRequestWindowsOpening = false;
            _importScriptForm.ShowDialog();

        }


        void SelectImportScriptWindow(object o, EventArgs e)
        {
            // Imports only when the dialog produced at least one file status and the user
            // requested the import. Cancelling only re-enables the guard flag.
            if (_importScriptForm.ImportPythonScriptStatuses.Any() && _importScriptForm.ImportRequested)
                UpdateUiScriptsAsync(_importScriptForm.ImportPythonScriptStatuses).GetAwaiter().GetResult();
            _isAnotherRequestWindowsOpening = true;

        }
        void DeleteScript()
        {
            var script = SelectedPythonScript;
            if (script == null)
                return;
            // Passes the default import folder, the script's database id and file name, and its
            // ScriptGuid, which is fetched synchronously from the repository. The last argument
            // reloads the script list when the dialog invokes it.
            _messageDialogFactory.CreateDeleteScriptDialogWindow(
                _configuration.ImportScriptDefaultDirectory,
                script.DatabaseId,
                script.Details[0].FileName,
                ScriptRepository.GetImportScript(script.DatabaseId).GetAwaiter().GetResult().ScriptGuid,
                string.Format(ResourceUtil.Get("AdministratePythonScripts_DeleteQuestion"), script.ScriptName),
                ResourceUtil.Get("AdministratePythonScripts_DeleteTitle"),
                (_, __) => GetScripts().GetAwaiter().GetResult()).ShowDialogToFront();
        }

        void ResetView()
        {

        }

        async Task UpdateUiScriptsAsync(List<ImportPythonScriptStatus> importPythonScripts)
        {

            try
            {
                // A null status means no script file was chosen, and nothing is imported.
                var (schemaDefinition, pythonScriptImportStatus, definitionFile) = await GetFileDefinition(importPythonScripts);
                if (pythonScriptImportStatus != null)
                {
                    // The script bytes are read once here and written into the execution folder
                    // after the database insert succeeds.
                    var contentFile = File.ReadAllBytes(pythonScriptImportStatus.Path);

                    (var idScript, var versionSchema) = await CheckSchemaDefinitionAndImport(schemaDefinition, contentFile);
                    // A null id means the insert hit the PK_ImportedScripts conflict. In that case
                    // versionSchema holds the error text, and a closing parenthesis is appended in
                    // the message.
                    if (!idScript.HasValue)
                    {
                        UserNotification.ReportError(ResourceUtil.Get("AutomationModule_ScriptUPdatedNoSuccessfly") + versionSchema + ")", ResourceUtil.Get("AutomationModule_ManageStrings_Title_Error"));
                        return;
                    }

                    // Removes the script file, so only the other files' paths go to Store, along
                    // with the new id and the schema file path.
                    importPythonScripts.Remove(pythonScriptImportStatus);
                    await ImportedScriptFiles.Store(ParameterSchemaRepository, SharedData, idScript.Value, definitionFile, importPythonScripts.Select(g => g.Path).ToList());
                    // Writes the script under the file name declared in the schema, which is the
                    // same path SelectionChanged later builds.
                    File.WriteAllBytes(Path.Combine(SharedData.CurrentExecutionFolder, schemaDefinition.FileName), contentFile);
                    await GetScripts();
                }
            }
            catch (DbUpdateException exception) when (exception.GetBaseException().Message.Contains("PK_ImportedScripts"))
            {
                // A PK_ImportedScripts conflict raised while storing files or reloading is
                // reported with an empty message text.
                UserNotification.ReportError("", ResourceUtil.Get("AutomationModule_ManageStrings_Title_Error"));
            }

        }

        async Task<(SchemaDefinition, ImportPythonScriptStatus, string)> GetFileDefinition(List<ImportPythonScriptStatus> importPythonScripts)
        {
            // Fallback candidates for the script file are paths whose text contains "py" anywhere.
            var notValidFile = importPythonScripts.Where(g => g.Path.Contains("py")).ToList();
            // The schema file is the first path containing "Library".
            var definitionFile = importPythonScripts.FirstOrDefault(g => g.Path.Contains("Library")).Path;
            var schemaManager = await SchemaManagerFactory.Create(definitionFile, false);
            var schemaDefinition = schemaManager.GetSchemaDefinition(true);
            // Prefers the path ending with the schema's FileName, so FileName "run.py" matches
            // "pkg\run.py". Otherwise it falls back to the first "py" candidate, and First throws
            // if there is none.
            return (schemaDefinition, importPythonScripts.FirstOrDefault(g => g.Path.EndsWith(schemaDefinition.FileName)) ?? notValidFile.First(), definitionFile);

        }


        /// <summary>
        /// Inserts one enabled ImportScript built from the schema metadata and returns its new id,
        /// with LastRun set to 1900-01-01.
        /// </summary>
        async Task<(long? id, string errorMessage)> CheckSchemaDefinitionAndImport(SchemaDefinition schemaDefinition, byte[] contentFile)
        {
            try
            {
                long id = await ScriptRepository.ImportNewScript(new ImportScript()
                {
                    Enabled = true,
                    CreatedBy = schemaDefinition.CreatedBy,
                    Description = schemaDefinition.Description,
                    Name = schemaDefinition.Name,
                    FileName = schemaDefinition.FileName,
                    LastRun = new(1900, 1, 1),
                    Version = schemaDefinition.Version,
                    CompatibilityVersion = schemaDefinition.CompatibilityVersion,
                    ScriptGuid = schemaDefinition.ScriptGuid,
                    SourceLink = schemaDefinition.DocumentationUrl
                });
                return (id, null);
            }
            catch (DbUpdateException exception) when (exception.GetBaseException().Message.Contains("PK_ImportedScripts"))
            {
                // Only a duplicate key on PK_ImportedScripts becomes a message here. Other
                // database errors propagate to UpdateUiScriptsAsync.
                return (null, ResourceUtil.Get("AutomationModule_AlreadyExistsScript") + schemaDefinition.FileName + ResourceUtil.Get("AutomationModule_TryToMoveTheFile"));
            }
        }

        public async Task SelectionChanged(object selectedItem)
        {
            if (selectedItem is PythonScriptImportsModel pythonScriptImportsModel)
            {
                await ChangeFavoriteScript(pythonScriptImportsModel.DatabaseId);

                _scriptViewModel.PythonScriptName = pythonScriptImportsModel.ScriptName;
                _scriptViewModel.DataBaseId = pythonScriptImportsModel.DatabaseId;
                // The id is stored in SharedData as well as in the private view model.
                SharedData.DataBaseId = pythonScriptImportsModel.DatabaseId;
                // Combines the execution folder with the schema-declared file name, which matches
                // where UpdateUiScriptsAsync writes the script.
                _scriptViewModel.Path =  Path.Combine(SharedData.CurrentExecutionFolder,pythonScriptImportsModel.Details[0].FileName);
                _scriptViewModel.ScriptName = pythonScriptImportsModel.ScriptName;
                // Must run after the assignments above because GetParameters reads
                // _scriptViewModel.DataBaseId.
                await GetParameters();
            }

        }

        async Task ChangeFavoriteScript(long id)
        {
            var userSetting = await ScriptUserSettingsRepository.GetSettings(id);

        }


        async Task GetParameters()
        {
            // Loads the stored schema content for the script and parses it from that text rather
            // than from a file on disk.
            var parameterSchema = await ParameterSchemaRepository.GetParameterSchemaToImport(_scriptViewModel.DataBaseId);
            var schemaManager = await SchemaManagerFactory.CreateFromFileContent(parameterSchema.Content, false);
            _schemaDefinition = schemaManager.GetSchemaDefinition(true);
            // Converts the schema into parameter models typed with the numeric and file/folder
            // controls, replacing the bound collection.
            SelectedScriptParameters = SchemaDataAnalysis.ToPythonScriptParameters<PythonScriptParametersModel, NumericUpDownControl, FileFolderDialogueControls>(_schemaDefinition);

        }

        public void SetSelectedScript(string scriptName)
        {
            // Matches ScriptName exactly. The assignment goes through the property setter, so the
            // selection logic runs, and no match sets the selection to null.
            SelectedPythonScript = PythonScripts.FirstOrDefault(g => g.ScriptName == scriptName);
        }
    }
}

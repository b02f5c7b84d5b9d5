/*
 * Shows a dialog that lets the user set the parameters of one imported Python script, keep those
 * values as named profiles, and run the script with them. The constructor builds the parameter
 * rows from the schema, applies the profile flagged as default, then fills the profile box and
 * writes the selected profile's values over the controls. Mouse and key events compare the
 * controls with the selected profile. When they differ, the profile's name gets the edited mark
 * and the window enters a creating-new-profile mode, in which saving, switching, closing and
 * running offer a save dialog. Profiles are stored through the profiles repository as JSON of the
 * key-to-value dictionary, and running passes the current values to the script executor inside a
 * progress dialog.
 */
#region Using

using AutomationModule.Config;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Models;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.CommandExecution;
using AutomationModule.Helper.Decorators;
using AutomationModule.Helper.Model;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.Helper.ScriptManagement;
using AutomationModule.UserControls;
using AutomationModule.ViewModels;
using AutomationModule.WindowFactories;
using AutomationModule.XamlTools;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Key = System.Windows.Input.Key;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
# endregion

namespace AutomationModule.Views
{
    /// <summary>
    /// Interaction logic for ScriptParameters.xaml
    /// </summary>
    ///#DocumentationMethodNames GetClassName;Decorate Closing;Init window
    public partial class ScriptParameters : IUserProfileAsker
    {
        /// <summary>
        /// Key-to-value map handed to the script executor. It is replaced by the values read from
        /// the controls when a profile is saved or when a run starts with a profile selected, and
        /// by the schema defaults when no profile is selected and every property has a default.
        /// </summary>
        public Dictionary<string, object> Parameters { get; private set; } = new Dictionary<string, object>();
        /// <summary>
        /// Set to true when a profile is saved or changes are discarded; the constructor resets it
        /// to false.
        /// </summary>
        public bool ParametersApproved { get; set; }

        private readonly SchemaDefinition _schema;
        private readonly PythonScriptViewModel _scriptSelection = new PythonScriptViewModel();
        private readonly ISchemaDataAnalysis _dataAnalysis;
        private readonly IUserNotification _userNotification;
        private readonly IProfilesRepository _profilesRepository;
        private readonly ISaveProfileAsFactory _saveProfileAsFactory;
        private readonly IMessageDialogFactory _messageDialogFactory;
        private readonly IImportedScriptRepository _importedScriptRepository;
        private readonly IScriptExecutor _scriptExecutor;
        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly IResultNotification _resultNotification;
        private readonly IScriptOutputReporter _scriptOutputReporter;
        private readonly IFileAndFolderOpening _fileAndFolderOpening;
        /// <summary>
        /// Operations added by DecorateClosing, executed in the order they were added when the
        /// window closes.
        /// </summary>
        private readonly List<IClosingDecorator> _closingOperation = new List<IClosingDecorator>();
        private readonly ISharedData _sharedData;
        private readonly Lazy<IProcessContext> _lazyProcessContext;
        /// <summary>
        /// A single popup shared by every parameter label to show that parameter's description.
        /// </summary>
        private readonly Popup _toolTipPopup = new Popup();


        private readonly IPluginLogger _log;


        /// <summary>
        /// Profiles last read from the repository. CheckProfileStateAndAskUser renames entries of
        /// this list in memory only, so reloading it from the repository brings the stored names
        /// back.
        /// </summary>
        private List<FullProfileDescription> _profileNames;
        /// <summary>
        /// Database id taken from the shared data when the window is built. Profiles are read and
        /// written under this id, and it picks the script whose DatabaseId matches.
        /// </summary>
        private readonly long _dataBaseId;
        /// <summary>
        /// Set through CloseWithoutSavingProfile. While it is true, closing skips the save prompt
        /// and Run_Handler skips the run; Run_Handler then clears it.
        /// </summary>
        private bool _closePopUpVisible;
        /// <summary>
        /// True once the view was found to differ from the selected profile and the profile's name
        /// got the edited mark. It stops CheckProfileStateAndAskUser from marking the name twice
        /// and makes saving and deleting strip the mark.
        /// </summary>
        private bool _isInCreatingNewProfileMode;
        private bool _profileChanged;

        /// <summary>
        /// When false, the next selection change in the profile box that has a list attached skips
        /// the save prompt and profile loading, and then sets this back to true. It is cleared
        /// before the list is rebuilt in code.
        /// </summary>
        private bool _chkListViewHasChanged = true;


        public ScriptParameters(ISchemaManager schemaManager,
            ISchemaDataAnalysis schemaDataAnalysis,
            ISaveProfileAsFactory saveProfileAsFactory,
            ISharedData sharedData,
            IUserNotification userNotification,
            IProfilesRepository profilesRepository,
            IMessageDialogFactory messageDialogFactory,
            IPluginLogger log,
            IImportedScriptRepository scriptRepository,
            IScriptExecutor scriptExecutor,
            IPluginFileManagement automationModuleFileManagement,
            IResultNotification resultNotification,
            IScriptOutputReporter scriptOutputReporter,
            IFileAndFolderOpening fileAndFolderOpening,
            Lazy<IProcessContext> lazyProcessContext)
        {
            // The controls must exist before the rest of the constructor fills the parameter list
            // and the profile box.
            InitializeComponent();

            _schema = schemaManager.GetSchemaDefinition(true);
            _saveProfileAsFactory = saveProfileAsFactory;
            _messageDialogFactory = messageDialogFactory;
            _dataAnalysis = schemaDataAnalysis;
            _userNotification = userNotification;
            _profilesRepository = profilesRepository;
            _importedScriptRepository = scriptRepository;
            _scriptExecutor = scriptExecutor;
            _automationModuleFileManagement = automationModuleFileManagement;
            _automationModuleFileManagement.Initialize(lazyProcessContext);
            _resultNotification = resultNotification;
            _scriptOutputReporter = scriptOutputReporter;
            _fileAndFolderOpening = fileAndFolderOpening;
            _lazyProcessContext = lazyProcessContext;
            _log = log;

            _sharedData = sharedData;
            // Reading .Value requires the shared data to hold a database id already.
            _dataBaseId = sharedData.DataBaseId.Value;

            // Parameter rows come from the schema, with numeric and file or folder controls as
            // value editors. The profile methods later reach each value control through the row's
            // Key and Content.
            Parameters_List.ItemsSource = _dataAnalysis.ToPythonScriptParameters<PythonScriptParametersModel,
                NumericUpDownControl, FileFolderDialogueControls>(_schema);


            // A constructor cannot await, so repository calls are waited on synchronously here.
            // The script chosen is the first enabled one whose DatabaseId equals the window's
            // database id.
            var selectedScript = GetSelectedScripts().GetAwaiter().GetResult()
                .FirstOrDefault(IsSelectedScript);

            var scriptName = selectedScript.ScriptName;
            Title = $"{scriptName} Script Parameters";


            _scriptSelection.PythonScriptName = selectedScript.ScriptName;
            _scriptSelection.DataBaseId = selectedScript.DatabaseId;
            // Each model from GetSelectedScripts carries exactly one details entry, so First gives
            // the script file, which is placed in the shared current execution folder.
            _scriptSelection.Path = Path.Combine(_sharedData.CurrentExecutionFolder,
                selectedScript.Details.First().FileName);
            _scriptSelection.ScriptName = selectedScript.ScriptName;

            // Order matters here. GetParameters runs before the profile box is filled, then the
            // default profile's values are applied, then the box gets its list and selection, and
            // LoadProfileValues finally writes the selected profile's values over the controls.
            Parameters = GetParameters(_schema).GetAwaiter().GetResult();
            InitProfileSelection_Handler();
            InitSaveProfileAs_Handler();
            FillDetailsLabel();
            LoadProfileValues().GetAwaiter().GetResult();


            ParametersApproved = false;
            _closePopUpVisible = false;
        }


        private void ScriptParameters_OnLoaded(object sender, RoutedEventArgs e)
        {
            _log.Info("#Class ScriptParameters #Function ScriptParameters_OnLoaded");
            // Switching Topmost on and then off again brings the window in front of other windows
            // without leaving it always on top.
            Activate();
            Topmost = true; // important
            Topmost = false; // important
            Focus(); // important
            _log.Info("#Class ScriptParameters #Function End OK");
        }

        /// <summary>
        /// Each decorator added here receives the reinitialized file management and the input path
        /// when the window closes. Calling this again adds more decorators rather than replacing
        /// the earlier ones.
        /// </summary>
        public void DecorateClosing(params IClosingDecorator[] closingDecorators)
        {
            _closingOperation.AddRange(closingDecorators);
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The save prompt appears only when no profile is selected or the selected name
            // carries the edited mark, and not after CloseWithoutSavingProfile. The closing
            // decorators run afterwards in every case.
            if (!_closePopUpVisible)
            {
                var selectedProfileName =
                    ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name;
                if (string.IsNullOrEmpty(selectedProfileName) || selectedProfileName.EndsWith(EndMarks.EditedMark))
                {
                    _messageDialogFactory.CreateOnCloseProfileSavingWindow(this, this).ShowDialog();
                }
            }


            // Clean up directory
            _automationModuleFileManagement.Initialize(_lazyProcessContext);
            // Decorators run in the order they were added, each receiving the input path.
            foreach (var closingOperation in _closingOperation)
            {
                closingOperation.ExecuteOperation(_automationModuleFileManagement, Constants.InputPath);
            }
        }

        /// <summary>
        /// Switches the shared data to the given database id when it differs or when the current
        /// execution folder is missing, then makes sure that folder exists. Nothing in it awaits,
        /// so it returns an already completed task.
        /// </summary>
        private Task HandleDataBase(long dataBaseId)
        {
            if (_sharedData.DataBaseId != dataBaseId || !Directory.Exists(_sharedData.CurrentExecutionFolder))
            {
                _sharedData.DataBaseId = dataBaseId;

                if (!Directory.Exists(_sharedData.CurrentExecutionFolder) ||
                    Directory.GetFiles(_sharedData.CurrentExecutionFolder).Length == 0)
                {
                    Directory.CreateDirectory(_sharedData.CurrentExecutionFolder);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Picks the starting values: the JSON content of the profile selected in the box,
        /// otherwise the schema defaults when every property has a non-empty default, otherwise an
        /// empty dictionary. For example, with no selection, properties a (default 1) and b (empty
        /// default) give an empty dictionary.
        /// </summary>
        private async Task<Dictionary<string, object>> GetParameters(SchemaDefinition schema)
        {
            await HandleDataBase(_scriptSelection.DataBaseId);

            var parameters = new Dictionary<string, object>();
            // When called from the constructor, this runs before the profile box has received its
            // list.
            if (ProfilesTemplateNames_ComboBox.SelectedIndex > -1)
            {
                parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem).Content);
            }
            else if (schema.Contract.ParameterSchema.Properties.All(x => !string.IsNullOrEmpty(x.Value.Default.ToString())))
            {
                parameters = schema.Contract.ParameterSchema.Properties.ToDictionary(x => x.Key,
                    x => x.Value.Default);
            }

            return parameters;
        }

        /// <summary>
        /// Reads the current script descriptions and keeps only the non-null, enabled ones. Each is
        /// wrapped in a model with a single details entry filled from the description.
        /// </summary>
        private async Task<IEnumerable<PythonScriptImportsModel>> GetSelectedScripts()
        {
            var output = new List<PythonScriptImportsModel>();
            var scriptDescriptions = await _importedScriptRepository.GetUpToDateScriptDescriptions();

            output.AddRange(scriptDescriptions
                .Where(s => s != null && s.Enabled)
                .Select(s => new PythonScriptImportsModel
                {
                    DatabaseId = s.Id,
                    IsEnable = s.Enabled,
                    ScriptName = s.Name,
                    Details = new ObservableCollection<PythonScriptImportDetailsModel>
                    {
                        new PythonScriptImportDetailsModel
                        {
                            CreatedBy = s.CreatedBy,
                            Description = s.Description,
                            FileName = s.FileName,
                            LinkDocument = s.SourceLink,
                            Version = s.Version,
                            CompatibilityVersion = s.CompatibilityVersion
                        }
                    }
                }));
            return new ObservableCollection<PythonScriptImportsModel>(output);
        }

        /// <summary>
        ///     Set up the values from the schema.
        /// </summary>
        private void FillDetailsLabel()
        {
            _dataAnalysis.ToPythonScriptParameters<PythonScriptParametersModel, NumericUpDownControl,
                FileFolderDialogueControls>(_schema);
        }

        /// <summary>
        /// Serializes the parameters to JSON and stores them under the given name for the window's
        /// database id. ShowSaveProfileDialogBox deletes the profile chosen for replacement before
        /// calling this.
        /// </summary>
        private async Task UpsertProfile(Dictionary<string, object> parameters, string profileName)
        {
            _log.Info("#Class ScriptParameters #Function UpsertProfile");
            var content = JsonConvert.SerializeObject(parameters);
            await _profilesRepository.SetUpProfile(new ProfileToImport
            {
                Name = profileName,
                Content = content
            }, _dataBaseId);
        }

        /// <summary>
        /// Restores values from the selected profile for the controls under the clicked button's
        /// parent panel. Each ContentControl there wraps another ContentControl whose content is
        /// the value control, and a control whose Name matches a key in the profile's JSON gets the
        /// saved value. Nothing happens when no profile is selected.
        /// </summary>
        private void ResetToDefault_Handler(object sender, RoutedEventArgs e)
        {
            _log.Info("#Class ScriptParameters #Function ResetToDefault_Handler");
            if (sender is Button button)
            {
                if (button.Parent is StackPanel gridValues)
                {
                    var defaultContent =
                        ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Content;
                    if (defaultContent != null)
                    {
                        var defaultParameters =
                            JsonConvert.DeserializeObject<Dictionary<string, object>>(defaultContent);
                        var selectedControl = gridValues.Children.OfType<ContentControl>();

                        selectedControl.ToList().ForEach(c =>
                        {
                            var control = (c.Content as ContentControl)?.Content as Control;
                            var controlName = control?.Name;
                            if (!string.IsNullOrEmpty(controlName) &&
                                defaultParameters.TryGetValue(controlName, out var value) && control != null)
                            {
                                ControlExtensions.SetContentValue(control, value);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the profile list and applies the values of the first profile flagged IsDefault
        /// to the controls. With no such profile, the controls keep their values.
        /// </summary>
        private void InitProfileSelection_Handler()
        {
            _log.Info("#Class ScriptParameters #Function InitProfileSelection_Handler");
            _profileNames = _profilesRepository.GetProfiles(_dataBaseId).GetAwaiter().GetResult();

            var item = _profileNames.Where(p => p.IsDefault)?.FirstOrDefault();

            if (item != null)
            {
                SetProfileDefault(item);
            }
        }

        /// <summary>
        ///     Sets the profile default.
        /// </summary>
        /// <param name="defaultProfile">The default profile.</param>
        private void SetProfileDefault(FullProfileDescription defaultProfile)
        {
            _log.Info("#Class ScriptParameters #Function SetProfileDefault");
            // Only keys present in the profile's JSON change; a control whose key is absent keeps
            // its current value.
            var tmpParameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(defaultProfile.Content);

            var ctrols = Parameters_List.Items.Cast<PythonScriptParametersModel>().ToList();
            ctrols.ForEach(c =>
            {
                if (tmpParameters.TryGetValue(c.Key, out var value))
                {
                    ControlExtensions.SetContentValue(c.Content.Content as Control, value);
                }
            });
        }

        /// <summary>
        /// Applies the profile selected in the box, or the first stored profile when none is
        /// selected, to the matching controls. With no stored profiles it changes nothing.
        /// </summary>
        private async Task LoadProfileValues()
        {
            _log.Info("#Class ScriptParameters #Function LoadProfileValues");
            var profiles = await _profilesRepository.GetProfiles(_dataBaseId);
            if (profiles != null && profiles.Count > 0)
            {
                var defaultProfile = (FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem;
                var contentProfile = defaultProfile != null ? defaultProfile.Content : profiles.First().Content;
                var loadedProfile = JsonConvert.DeserializeObject<Dictionary<string, object>>(contentProfile);

                Parameters_List.Items.Cast<PythonScriptParametersModel>().ToList().ForEach(i =>
                {
                    if (loadedProfile.TryGetValue(i.Key, out var value))
                    {
                        ControlExtensions.SetContentValue(i.Content.Content as Control, value);
                    }
                });
            }
        }

        /// <summary>
        /// Reloads the profiles into the box, shown by Name and keyed by Id. Without a name it
        /// selects the profile with the latest LastSelectionDate, so B chosen today wins over A
        /// chosen yesterday. With a name it selects the profile whose Name matches exactly, or
        /// nothing.
        /// </summary>
        private void InitSaveProfileAs_Handler(string profileName = null)
        {
            _log.Info("#Class ScriptParameters #Function InitSaveProfileAs_Handler");
            _profileNames = _profilesRepository.GetProfiles(_dataBaseId).GetAwaiter().GetResult();
            ProfilesTemplateNames_ComboBox.ItemsSource = _profileNames;
            ProfilesTemplateNames_ComboBox.DisplayMemberPath = "Name";
            ProfilesTemplateNames_ComboBox.SelectedValuePath = "Id";
            ProfilesTemplateNames_ComboBox.SelectedItem =
                profileName == null
                    ? _profileNames.OrderByDescending(p => p.LastSelectionDate)?.FirstOrDefault() ??
                      _profileNames.FirstOrDefault(p => p.Id == _profileNames.Min(x => x.Id))
                    : _profileNames.FirstOrDefault(p => p.Name == profileName);
        }


        /// <summary>
        ///     Method to cancel the dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Records that the user chose not to save, so OnClosing skips its save prompt and
        /// Run_Handler skips the run; Run_Handler clears the flag again.
        /// </summary>
        public void CloseWithoutSavingProfile()
        {
            _closePopUpVisible = true;
        }

        /// <summary>
        /// Re-applies the default profile's values, then checks whether the view now differs from
        /// the selected profile.
        /// </summary>
        private void ImportName_Click(object sender, RoutedEventArgs e)
        {
            InitProfileSelection_Handler();
            CheckProfileStateAndAskUser();
        }

        /// <summary>
        /// The row's DataContext supplies the description, shown between # signs. The shared popup
        /// is opened over the label even when the description is blank, in which case it has no
        /// child.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock textBlock && textBlock.Parent is StackPanel gridValues)
            {
                var parameter = (PythonScriptParametersModel) gridValues.DataContext;
                _toolTipPopup.Child = !string.IsNullOrWhiteSpace(parameter.Description)
                    ? new TextBox
                    {
                        Text = "#" + parameter.Description + "#",
                        Background = Brushes.White,
                        Foreground = Brushes.Black,
                        BorderBrush = Brushes.Black,
                    }
                    : null;
                _toolTipPopup.PlacementTarget = textBlock;
                _toolTipPopup.IsOpen = true;
            }
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            _toolTipPopup.IsOpen = false;
        }

        /// <summary>
        /// Every mouse move over the list re-checks for unsaved edits and re-validates, so the Run
        /// button follows the state of the controls.
        /// </summary>
        private void Parameters_List_MouseMove(object sender, MouseEventArgs e)
        {
            CheckProfileStateAndAskUser();
            RunButton.IsEnabled = AreParametersValid();
        }

        private void Parameters_List_KeyUp(object sender, KeyEventArgs e)
        {
            RunButton.IsEnabled = AreParametersValid();
        }

        /// <summary>
        /// Only value controls that implement IValidOrNot take part. The result is true when all of
        /// them report valid, including when there are none.
        /// </summary>
        private bool AreParametersValid()
        {
            return Parameters_List.Items.Cast<PythonScriptParametersModel>()
                .Select(p => p.Content.Content)
                .ToList()
                .OfType<IValidOrNot>()
                .All(v => v.IsValid);
        }

        /// <summary>
        /// Escape acts as Cancel and Return acts as Run, each only while its button is enabled.
        /// Handling the preview event lets the window see these keys before the focused control
        /// does.
        /// </summary>
        private void ScriptParameters_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            var runEnabled = RunButton.IsEnabled;
            var cancelEnabled = CancelButton.IsEnabled;

            if (key == Key.Escape)
            {
                if (cancelEnabled)
                {
                    Cancel_Click(sender, e);
                }
            }
            else if (key == Key.Return)
            {
                if (runEnabled)
                {
                    Run_Handler(sender, e);
                }
            }
        }

        /// <summary>
        ///     Method to open a new dialog to save the profile and show the result in the template library name input and use it.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void SaveProfileAs_OnClick(object sender, RoutedEventArgs e)
        {
            AskUserToSaveProfile();
        }

        /// <summary>
        /// In creating-new-profile mode the selected name carries the edited mark, so the mark is
        /// stripped and the name trimmed before it is offered; "Run1 *" becomes "Run1". Returns
        /// whether a profile was saved.
        /// </summary>
        public bool AskUserToSaveProfile()
        {
            _log.Info("#Class ScriptParameters #Function AskUserToSaveProfile");
            var selected = _isInCreatingNewProfileMode
                ? ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name
                    .Replace(EndMarks.EditedMark, EndMarks.UneditedMark).Trim()
                : ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name;

            var parametersSaved = ShowSaveProfileDialogBox(selected);
            return parametersSaved;
        }

        /// <summary>
        /// Offers the selection-box item's name, without the edited mark, as the default name. The
        /// selected item's cleaned name is passed on so the box selects that profile again after
        /// saving.
        /// </summary>
        public bool SaveProfileChanges()
        {
            _log.Info("#Class ScriptParameters #Function SaveProfileChanges");
            var selectedItem = ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectionBoxItem)?.Name
                .Replace(EndMarks.EditedMark, EndMarks.UneditedMark).Trim();
            var selectedBoxItem = ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name
                .Replace(EndMarks.EditedMark, EndMarks.UneditedMark).Trim();
            var parametersSaved = ShowSaveProfileDialogBox(selectedItem, selectedBoxItem);
            return parametersSaved;
        }

        /// <summary>
        /// Shows the save dialog modally, then reads which existing profile to replace and the new
        /// name. It captures the controls' values into Parameters before checking anything, and
        /// returns false when no name was given or a required field is empty.
        /// </summary>
        private bool ShowSaveProfileDialogBox(string defaultName, string defaultBoxItem = null)
        {
            var saveProfileDialog_Window =
                _saveProfileAsFactory.Create(_dataBaseId, defaultName);
            saveProfileDialog_Window.ShowDialog();
            var existingProfileToReplace =
                saveProfileDialog_Window.GetProfileName().GetAwaiter().GetResult();
            defaultName = saveProfileDialog_Window.GetNewProfileName();
            Parameters = Parameters_List.Items.Cast<PythonScriptParametersModel>()
                .ToDictionary(keySelector => keySelector.Key,
                    elementSelector => ControlExtensions.GetContentValue(elementSelector.Content.Content as Control));
            if (!string.IsNullOrEmpty(defaultName))
            {
                // For each required key, GetExpectedProperties returns the matching Parameters
                // entry or a default pair with a null key, which is dropped. For example, with a
                // and b required and Parameters {a: "x", b: ""}, both are kept, the empty string
                // is found, and the user is warned without saving.
                var requiredValues = _schema.Contract.ParameterSchema.Required
                    .Select(GetExpectedProperties)
                    .Where(f => f.Key != null)
                    .ToDictionary(k => k.Key, k => k.Value);

                if (requiredValues.ContainsValue(string.Empty) || requiredValues.ContainsValue(null))
                {
                    _log.Warn("The required fields are empty. Please fill them properly. For additional instructions, check the autocomplete tooltip.");
                    _userNotification.Warn(
                        "The required fields are empty. Please fill them properly. For additional instructions, check the autocomplete tooltip.",
                        string.Empty,
                        null,
                        false);
                }
                else
                {
                    _log.Info("#Class ScriptParameters #Function ShowSaveProfileDialogBox() Save profile");
                    // Saving replaces a profile by deleting the chosen existing one first and then
                    // writing the new one. The box is then reloaded from the repository and
                    // selects defaultBoxItem or, failing that, the new name.
                    ParametersApproved = true;
                    HandleProfileTransaction(existingProfileToReplace).SleepUntilResult();
                    UpsertProfile(Parameters, defaultName).SleepUntilResult();
                    InitSaveProfileAs_Handler(defaultBoxItem ?? defaultName);
                    _isInCreatingNewProfileMode = false;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Drops the edited state by reloading the list from the repository, which restores the
        /// stored names. The flag is cleared first so the next selection change with a list
        /// attached skips the save prompt. The controls keep their current values.
        /// </summary>
        public void DiscardProfileChanges()
        {
            _log.Info("#Class ScriptParameters #Function DiscardProfileChanges");
            _chkListViewHasChanged = false;
            _profileNames = _profilesRepository.GetProfiles(_dataBaseId).GetAwaiter().GetResult();
            ProfilesTemplateNames_ComboBox.ItemsSource = null;
            ProfilesTemplateNames_ComboBox.ItemsSource = _profileNames;
            _isInCreatingNewProfileMode = false;
            ParametersApproved = true;
        }

        /// <summary>
        /// Deletes the profile chosen for replacement, if there is one, so the following upsert
        /// stores it afresh.
        /// </summary>
        private async Task HandleProfileTransaction(FullProfileDescription profile)
        {
            _log.Info("#Class ScriptParameters #Function HandleTransaction");
            if (profile != null)
            {
                await _profilesRepository.DeleteProfile(profile.Id);
            }

            _log.Info("#Class ScriptParameters #Function End OK");
        }

        /// <summary>
        /// Resolves the selected name to a stored profile, stripping the edited mark in
        /// creating-new-profile mode, and opens the delete dialog for that profile's id. Nothing
        /// opens when no stored profile has that name.
        /// </summary>
        public void DeleteProfile()
        {
            _log.Info("#Class ScriptParameters #Function DeleteProfile");
            var selected = _isInCreatingNewProfileMode
                ? ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name
                    .Replace(EndMarks.EditedMark, EndMarks.UneditedMark).Trim()
                : ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name;

            var selectedItem = _profilesRepository.GetProfile(_dataBaseId, selected).GetAwaiter().GetResult();

            var deleteProfileName = AppConfig.PreviousProfileDelete;
            var deleteFileName = Constants.ProfileDeleteFileName;
            if (selectedItem != null)
            {
                _messageDialogFactory.CreateDeleteProfileDialogWindow(
                        selectedItem.Id, deleteProfileName, deleteFileName,
                        DeleteProfileDialogBox_OnClosed)
                    .ShowDialogToFront();
            }
        }

        /// <summary>
        /// Reloads the box after the delete dialog closes. The list is detached first, so any
        /// selection change raised in between finds no list and is ignored.
        /// </summary>
        private void DeleteProfileDialogBox_OnClosed(object sender, CancelEventArgs e)
        {
            ProfilesTemplateNames_ComboBox.ItemsSource = null;
            InitSaveProfileAs_Handler();
        }

        private void RenameOrRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteProfile();
        }

        /// <summary>
        ///     Compares the selected profile with the values in the view and marks the profile as edited if any values
        ///     differ
        /// </summary>
        private void CheckProfileStateAndAskUser()
        {
            // Once the name is marked, further checks stop until the mode is left, so the mark is
            // added only once.
            if (_isInCreatingNewProfileMode)
            {
                return;
            }

            var selectedProfileDescription = (FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem;
            _profileChanged = selectedProfileDescription != null &&
                              IsSelectedProfileDifferentFromView(selectedProfileDescription);

            if (_profileChanged)
            {
                _log.Info("#Class ScriptParameters #Function CheckProfileStateAndAskUser");
                var selectedName = ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name;

                // The mark is added to the in-memory names only, so "Run1" becomes "Run1 *". The
                // list is then detached and reattached so the box shows the new name, and the
                // marked entry is selected again.
                _profileNames.Where(p => p.Name == selectedName).ToList()
                    .ForEach(p => p.Name = selectedName + EndMarks.EditedMark);
                // Cleared so the selection change caused by reattaching the list skips the save
                // prompt and profile loading.
                _chkListViewHasChanged = false;
                ProfilesTemplateNames_ComboBox.ItemsSource = null;
                ProfilesTemplateNames_ComboBox.ItemsSource = _profileNames;
                ProfilesTemplateNames_ComboBox.SelectedItem =
                    _profileNames.FirstOrDefault(p => p.Name.EndsWith(EndMarks.EditedMark));

                ProfilesTemplateNames_ComboBox.DisplayMemberPath = "Name";
                ProfilesTemplateNames_ComboBox.SelectedValuePath = "Id";

                _isInCreatingNewProfileMode = true;
            }
        }

        /// <summary>
        /// Reports a difference when the key counts differ, or when any saved key is missing from
        /// the view or has different text. Values are compared through ToString, so a number read
        /// from JSON and the same number from a control match when their text is equal; "5" and
        /// "05" do not match. Two nulls count as equal.
        /// </summary>
        private bool IsSelectedProfileDifferentFromView(FullProfileDescription profile)
        {
            var savedParameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(profile.Content);
            var viewParameters = Parameters_List.Items.Cast<PythonScriptParametersModel>()
                .ToDictionary(p => p.Key, p => ControlExtensions.GetContentValue(p.Content.Content as Control));

            return viewParameters.Count != savedParameters.Count ||
                   savedParameters.Any(s => !viewParameters.TryGetValue(s.Key, out var value) || value?.ToString() != s.Value?.ToString());
        }

        /// <summary>
        ///     Called when [selected profile changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnSelectedProfileChanged(object sender, SelectionChangedEventArgs e)
        {
            _log.Info("#Class ScriptParameters #Function OnSelectedProfileChanged");
            // Selection changes raised while the list is detached are ignored.
            if (((ComboBox) e.Source).ItemsSource != null)
            {
                if (_chkListViewHasChanged)
                {
                    // With no removed item the old id is -1, which keeps the save prompt from
                    // appearing on a first selection. The prompt appears only when switching
                    // between two different profiles while in creating-new-profile mode.
                    var oldSelectedId = e.RemovedItems.Count == 0
                        ? -1
                        : ((FullProfileDescription) e.RemovedItems.Cast<object>().FirstOrDefault()).Id;
                    var newSelectedId = ((FullProfileDescription) ((Selector) e.Source).SelectedItem)?.Id;
                    if (oldSelectedId != newSelectedId
                        && _isInCreatingNewProfileMode && newSelectedId != null
                        && oldSelectedId != -1)
                    {
                        _messageDialogFactory.CreateProfileSavingWindowV2(this, this).ShowDialog();
                    }

                    // The mode is left whatever the user chose in the prompt.
                    _isInCreatingNewProfileMode = false;

                    // When the new id is null or not in the box's list, the handler stops here and
                    // leaves the flag unchanged.
                    if (((ComboBox) e.Source).ItemsSource.Cast<FullProfileDescription>().All(x => x.Id != newSelectedId))
                    {
                        return;
                    }

                    var newProfile = _profileNames.FirstOrDefault(p => p.Id == newSelectedId);
                    if (newProfile != null)
                    {
                        // Choosing a profile stamps its last selection time, which
                        // InitSaveProfileAs_Handler later uses to pick the initial selection. The
                        // profile's values are then applied to the controls.
                        _profilesRepository.UpdateProfileProperties(newProfile.Id,
                            lastSelectionDate: DateTime.Now).GetAwaiter().GetResult();
                        SetProfileDefault(newProfile);
                        ProfilesTemplateNames_ComboBox.SelectedItem = newProfile;
                        RenameOrRemoveButton.IsEnabled =
                            ProfilesTemplateNames_ComboBox.Items.Count > 0 && newProfile.Name != null
                                                                           && !newProfile.Name.ToLower()
                                                                               .StartsWith(
                                                                                   Constants.ImportedProfileNameStart);
                    }
                }

                // Rename or remove is enabled unless the selected profile is flagged as default.
                RenameOrRemoveButton.IsEnabled = !((FullProfileDescription) ((Selector) e.Source).SelectedItem)
                    .IsDefault;
                // Re-arms the check for the next selection change.
                _chkListViewHasChanged = true;
            }
        }

        /// <summary>
        /// Profiles whose lower-cased name starts with the imported-profile prefix cannot be
        /// renamed or removed from this button.
        /// </summary>
        private void SearchInComboBoxHistory_Loaded(object sender, RoutedEventArgs e)
        {
            if (ProfilesTemplateNames_ComboBox.SelectedItem is FullProfileDescription profile &&
                profile.Name.ToLower().StartsWith(Constants.ImportedProfileNameStart))
            {
                RenameOrRemoveButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mouse moves over the profile bar also re-check for unsaved edits.
        /// </summary>
        private void ParameterProfilesBar_OnMouseMove(object sender, MouseEventArgs e)
        {
            CheckProfileStateAndAskUser();
        }

        /// <summary>
        /// Any key press in the window re-checks for unsaved edits too.
        /// </summary>
        private void ScriptParameters_OnKeyDown(object sender, KeyEventArgs e)
        {
            CheckProfileStateAndAskUser();
        }

        private bool Run_StateValid(out string message)
        {
            var sb = new StringBuilder();

            message = sb.ToString();
            return !message.Any();
        }


        /// <summary>
        ///     Method to run the selected Python script with the current parameters.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Run_Handler(object sender, RoutedEventArgs e)
        {
            // Before running, a missing selection or an edited profile opens the saving window.
            var selectedProfileName =
                ((FullProfileDescription) ProfilesTemplateNames_ComboBox.SelectedItem)?.Name;
            if (string.IsNullOrEmpty(selectedProfileName) || selectedProfileName.EndsWith(EndMarks.EditedMark))
            {
                _messageDialogFactory.CreateProfileSavingWindow(this, this).ShowDialog();
            }

            // If _closePopUpVisible has been set by now through CloseWithoutSavingProfile, no run
            // happens. The flag is cleared at the end either way.
            if (!_closePopUpVisible)
            {
                var output = string.Empty;
                ProgressDialogResult magicsProgress = null;
                var actionParameters = new Dictionary<string, object>();
                IStdObserver observer = null;

                // When called, this callback stores the observer that the worker later passes to
                // the executor.
                Action<IStdObserver> notifyMagics = o => observer = o;
                if (Run_StateValid(out var state) && _scriptSelection.PythonScriptName != string.Empty)
                {
                    var arguments = string.Empty;
                    var scriptPath = _scriptSelection.Path;
                    var inputModelPath = Constants.InputPath;
                    //Check if there has been a selection of a profile
                    if (ProfilesTemplateNames_ComboBox.SelectedIndex > -1)
                    {
                        // With a profile selected, the script runs with the controls' current
                        // values. Otherwise the schema defaults are used when every property has
                        // one, and failing that Parameters keeps its earlier value.
                        Parameters = Parameters_List.Items.Cast<PythonScriptParametersModel>()
                            .ToDictionary(keySelector => keySelector.Key,
                                elementSelector => ControlExtensions.GetContentValue(elementSelector.Content.Content as Control));
                    }
                    else if (_schema.Contract.ParameterSchema.Properties
                        .All(f => !string.IsNullOrEmpty(f.Value.Default.ToString())))
                    {
                        //set default parameters
                        Parameters = _schema.Contract.ParameterSchema.Properties
                            .ToDictionary(k => k.Key,
                                k => k.Value.Default);
                    }

                    // The output file takes the input file's name inside the output directory. For
                    // example, an input path ending in model.json with output directory out gives
                    // out\model.json.
                    var outputDirectory = _automationModuleFileManagement.GetOutputDir();
                    var outputFileName = Path.GetFileName(inputModelPath);
                    var outputPath = Path.Combine(outputDirectory, outputFileName);
                    _log.Info($"#Function Run_Handler #OutputFile {inputModelPath} - {outputPath}");

                    // Reporting is appended here inside the worker and invoked after
                    // ProgressDialog.Start returns. It stays a no-op when the script threw.
                    Action writeActionBackedUp = () => { };

                    magicsProgress = ProgressDialog.Start(this,
                        "Python script working...",
                        (BackgroundWorker bw, DoWorkEventArgs ea) =>
                        {
                            // Any earlier output file is deleted, and the worker polls every 500
                            // ms until it is gone, so a stale file cannot be taken for this run's
                            // result.
                            File.Delete(outputPath);
                            while (File.Exists(outputPath))
                            {
                                Thread.Sleep(500);
                            }

                            try
                            {
                                // The executor gets the observer as it stands when the worker
                                // runs, and the lines of the result are joined with newlines into
                                // the output text.
                                var taskResult = _scriptExecutor.ExecuteScript(scriptPath,
                                    inputModelPath,
                                    outputPath,
                                    arguments,
                                    Parameters,
                                    observer,
                                    Constants.magicsVersion);
                                taskResult.SleepUntilResult();
                                output = string.Join(Environment.NewLine, taskResult.Result);

                                var xesAction = _fileAndFolderOpening.CreateAction(actionParameters, _schema);

                                writeActionBackedUp += () =>
                                {
                                    _scriptOutputReporter.NotifyUsersBasedOnContent(output, xesAction);
                                };
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged and reported to the user. The run still
                                // counts for the last-run time recorded below.
                                _log.Error(AppConfig.ErrorExecutingScript, ex);

                                _userNotification.ReportError(
                                    "Python script failed.",
                                    string.Concat("Error", magicsProgress?.Content),
                                    null,
                                    true);
                            }
                        },
                        new ProgressDialogSettings(true, true, false,
                            "Process progress", 2, _scriptSelection.FullNamePath),
                        notifyMagics,
                        _scriptExecutor);

                    writeActionBackedUp();

                    // The result notice is skipped when the progress dialog was cancelled.
                    if (magicsProgress != null && !magicsProgress.Cancelled)
                    {
                        _resultNotification.NotifyUserAboutResult(outputPath, inputModelPath);
                    }

                    // The last-run time is recorded whether or not the script succeeded.
                    _importedScriptRepository.UpdateLastRun(_scriptSelection.DataBaseId, DateTime.Now)
                        .SleepUntilResult();
                }
                else
                {
                    // Reached when the state check returns a message or the script has an empty
                    // name.
                    _userNotification.ReportError(
                        $"Could not run Python script due to {state} is missed in Add-ins",
                        "Warning",
                        null,
                        true);
                }
            }

            _closePopUpVisible = false;
        }

        /// <summary>
        /// Matches by database id, which is how the constructor picks the script from the enabled
        /// ones.
        /// </summary>
        private bool IsSelectedScript(PythonScriptImportsModel script)
        {
            return script.DatabaseId == _dataBaseId;
        }

        /// <summary>
        /// Returns the Parameters entry for the key, or a default pair with a null key and value
        /// when the key is absent.
        /// </summary>
        private KeyValuePair<string, object> GetExpectedProperties(string key)
        {
            return Parameters.FirstOrDefault(p => p.Key == key);
        }
    }
}

/*
 * Shows the imported scripts in a list and changes them from its buttons: import after a licence
 * check, parameters, enabled state, favourite and delete. Every repository call blocks the UI
 * thread until it completes. After a change, Changed asks the syncer to update the other
 * registered windows and then reloads this list. The window registers in its constructor and
 * deregisters when it closes, and closing decorators added through DecorateClosing run in order at
 * that point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Models;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.Decorators;
using AutomationModule.Helper.Licensing;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.Helper.ScriptManagement;
using AutomationModule.Helper.UiSync;
using AutomationModule.Util;
using AutomationModule.WindowFactories;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.Views
{
    /// <summary>
    /// Lists the imported scripts; imports a package once the licence check passes, opens a script's parameters,
    /// enables, disables and deletes scripts and chooses the favourite one.
    /// </summary>
    public partial class AdministratePythonScripts : Window, ISyncUi
    {
        private readonly IImportedScriptRepository _scriptRepository;
        private readonly IPluginLogger _pluginLogger;
        private readonly IConfiguration _configuration;
        private readonly Lazy<IProcessContext> _processContext;
        private readonly IScriptParametersFactory _scriptParametersFactory;
        private readonly IPluginFileManagement _pluginFileManagement;
        private readonly ISchemaManagerFactory _schemaManagerFactory;
        private readonly IImportScriptPackageFactory _importScriptPackageFactory;
        private readonly ISyncer _syncer;
        private readonly IUserNotification _userNotification;
        private readonly IImportScriptSettingsRepository _importScriptSettingsRepository;
        private readonly ILicenseCheckerFactory _licenseCheckerFactory;
        private readonly IParameterSchemaRepository _parameterSchemaRepository;
        private readonly IMessageDialogFactory _messageDialogFactory;
        private readonly ISharedData _sharedData;
        /// <summary>
        /// Filled by DecorateClosing and run in the order they were added, in OnClosing; a
        /// decorator added twice runs twice.
        /// </summary>
        private readonly List<IClosingDecorator> _closingDecorators = new List<IClosingDecorator>();

        public AdministratePythonScripts(
            IImportedScriptRepository scriptRepository,
            IPluginLogger pluginLogger,
            IConfiguration configuration,
            Lazy<IProcessContext> processContext,
            IScriptParametersFactory scriptParametersFactory,
            IPluginFileManagement pluginFileManagement,
            ISchemaManagerFactory schemaManagerFactory,
            IImportScriptPackageFactory importScriptPackageFactory,
            ISyncer syncer,
            IUserNotification userNotification,
            IImportScriptSettingsRepository importScriptSettingsRepository,
            ILicenseCheckerFactory licenseCheckerFactory,
            IParameterSchemaRepository parameterSchemaRepository,
            IProfilesRepository profilesRepository,
            IMessageDialogFactory messageDialogFactory,
            ISharedData sharedData)
        {
            _scriptRepository = scriptRepository;
            _pluginLogger = pluginLogger;
            _configuration = configuration;
            _processContext = processContext;
            _scriptParametersFactory = scriptParametersFactory;
            _pluginFileManagement = pluginFileManagement;
            _schemaManagerFactory = schemaManagerFactory;
            _importScriptPackageFactory = importScriptPackageFactory;
            _syncer = syncer;
            _userNotification = userNotification;
            _importScriptSettingsRepository = importScriptSettingsRepository;
            _licenseCheckerFactory = licenseCheckerFactory;
            _parameterSchemaRepository = parameterSchemaRepository;
            _messageDialogFactory = messageDialogFactory;
            _sharedData = sharedData;
            // InitializeComponent creates ScriptsListView, so it must run before the first sync
            // fills the list.
            InitializeComponent();
            _syncer.Register(this);
            SyncWithLatestDbChanges();
        }

        /// <summary>
        /// Null when nothing is selected or when the selected item is not a ScriptDescription.
        /// </summary>
        private ScriptDescription SelectedScript => ScriptsListView.SelectedItem as ScriptDescription;

        public void SyncWithLatestDbChanges()
        {
            // Replaces the whole list with a fresh read each time, rather than updating its items.
            ScriptsListView.ItemsSource = _scriptRepository.GetScriptDescriptions().GetAwaiter().GetResult();
        }

        public void DecorateClosing(params IClosingDecorator[] closingDecorators)
        {
            _closingDecorators.AddRange(closingDecorators);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            _syncer.DeRegister(this);
            // Initializing again gives the file management this window's process context before
            // the decorators use it. The decorators also get the input path, which the operation
            // may have replaced.
            _pluginFileManagement.Initialize(_processContext);
            foreach (var closingDecorator in _closingDecorators)
            {
                closingDecorator.ExecuteOperation(_pluginFileManagement, Constants.InputPath);
            }
        }

        private void Changed()
        {
            // Notifies the other registered windows through the syncer, then reloads this list
            // directly.
            _syncer.RequestUpdate(this);
            SyncWithLatestDbChanges();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // The licence is checked before the import form opens; without a licence the user gets
            // an error and nothing is imported.
            if (!_licenseCheckerFactory.Create(LicenseCheckerType.Register).HasLicense())
            {
                _userNotification.ReportError(AutomationModule.Resources.AdministratePythonScripts_NoLicense, AutomationModule.Resources.AutomationModule_ManageStrings_Title_Error);
                return;
            }

            var importForm = _importScriptPackageFactory.Create();
            importForm.Owner = this;
            importForm.ShowDialog();
            // Closing the form without asking for an import leaves everything as it was, and the
            // list is not reloaded.
            if (!importForm.ImportRequested)
            {
                return;
            }

            try
            {
                // Only the listed exception types are reported to the user; any other type
                // propagates out of the handler. InvalidOperationException covers the one that
                // First throws when no file names a main script.
                Import(importForm.ImportPythonScriptStatuses.Select(s => s.Path).ToList()).GetAwaiter().GetResult();
            }
            catch (Exception exception) when (exception is InvalidDataException || exception is DbUpdateException || exception is InvalidOperationException)
            {
                _pluginLogger.Error(AutomationModule.Resources.AutomationModule_ScriptUPdatedNoSuccessfly, exception);
                _userNotification.ReportError(exception.GetBaseException().Message, AutomationModule.Resources.AutomationModule_ManageStrings_Title_Error);
            }

            // Runs after a failed import too, so a script row stored before the failure shows in
            // the list.
            Changed();
        }

        /// <summary>
        /// Stores the script and its definition, and copies the package's files into the script's execution folder.
        /// </summary>
        private async Task Import(List<string> files)
        {
            // The definition is the first file from which a main script name can be extracted; if
            // there is none, First throws InvalidOperationException.
            var definitionFile = files.First(f => ScriptManager.ExtractMainPythonScriptFromJsonParam(f) != string.Empty);
            var definition = (await _schemaManagerFactory.Create(definitionFile, true)).GetSchemaDefinition(true);
            // LastRun gets a fixed early value instead of the import time. The returned id ties
            // the definition and the files to this row.
            var id = await _scriptRepository.ImportNewScript(new ImportScript
            {
                Enabled = true,
                Name = definition.Name,
                Description = definition.Description,
                FileName = definition.FileName,
                Version = definition.Version,
                CompatibilityVersion = definition.CompatibilityVersion,
                ScriptGuid = definition.ScriptGuid,
                CreatedBy = definition.CreatedBy,
                SourceLink = definition.DocumentationUrl,
                LastRun = new DateTime(1900, 1, 1)
            });
            // Store sets the shared data's script id before copying, so the files go to this
            // script's execution folder. A failure here leaves the row already stored.
            await ImportedScriptFiles.Store(_parameterSchemaRepository, _sharedData, id, definitionFile, files);
        }

        private void ParametersButton_Click(object sender, RoutedEventArgs e)
        {
            // Covers both an empty selection and a disabled script.
            if (SelectedScript?.Enabled != true)
            {
                return;
            }

            var parameters = _scriptParametersFactory.Create(SelectedScript.Id, _processContext);
            parameters.Owner = this;
            parameters.ShowDialog();
            // Reloads after the modal dialog closes, in this window only; the other windows are
            // not notified.
            SyncWithLatestDbChanges();
        }

        private void EnableButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedScript != null)
            {
                // Only the id is passed, so the repository decides the new enabled state.
                _scriptRepository.ChangeEnabledState(SelectedScript.Id).GetAwaiter().GetResult();
                Changed();
            }
        }

        private void FavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            var script = SelectedScript;
            if (script == null)
            {
                return;
            }

            // The favourite is the script with priority 1. Clearing the old holder first keeps a
            // single holder through this path, and picking the current favourite clears it and
            // sets it again.
            var previous = _scriptRepository.GetFavoriteScript(1).GetAwaiter().GetResult();
            if (previous != null)
            {
                _importScriptSettingsRepository.SetUserSettings(previous.Id, new V2ScriptUserSettings { ScriptPriority = null }).GetAwaiter().GetResult();
            }

            _importScriptSettingsRepository.SetUserSettings(script.Id, new V2ScriptUserSettings { ScriptPriority = 1 }).GetAwaiter().GetResult();
            Changed();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var script = SelectedScript;
            if (script != null)
            {
                // The dialog does the deleting, and its handler calls Changed so the list reloads.
                // It gets the configured script directory and the script's id, file name and guid.
                _messageDialogFactory.CreateDeleteScriptDialogWindow(
                    _configuration.ImportScriptDefaultDirectory,
                    script.Id,
                    script.FileName,
                    script.ScriptGuid,
                    string.Format(AutomationModule.Resources.AdministratePythonScripts_DeleteQuestion, script.Name),
                    AutomationModule.Resources.AdministratePythonScripts_DeleteTitle,
                    (_, __) => Changed()).ShowDialogToFront();
            }
        }
    }
}

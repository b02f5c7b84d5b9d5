/*
 * A WPF window that checks whether a favorite script can run, loads that script's profiles and
 * lets the user pick one, or picks automatically when only one exists. It then runs the script
 * with that profile and closes. If the script is not accessible or has no profiles, it warns the
 * user, copies input files and sets a close flag. A two-second dispatcher timer and focus events
 * read that flag and close the window. Closing runs the registered closing decorators against the
 * plugin file management at the input path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.Decorators;
using AutomationModule.Helper.FavoriteScriptExecution;
using AutomationModule.Helper.Global;
using IFileOrFolderOpening = AutomationModule.Helper.ActionManagement.IFileOrFolderOpening;
using LocalResources = AutomationModule.Helper.LocalResources;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using IPluginFileManagement = Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls.IPluginFileManagement;
using static Nordeno.PluginSystem.Plugin.Helper.UserNotificationHelper;
using IUserNotification = AutomationModule.Helper.IUserNotification;

namespace AutomationModule.Views
{
    /// <summary>
    /// Interaktionslogik für ProfileSelection.xaml
    /// </summary>
    public partial class ProfileSelection : Window
    {
        private readonly IFavoriteScriptExecutor _favoriteScriptExecutor;
        private readonly ISharedData _sharedData;
        private readonly IFavoriteScriptManager _favoriteScriptManager;
        private readonly IUserNotification _userNotification;
        private readonly IPluginFileManagement _pluginFileManagement;
        private readonly IProfilesRepository _profilesRepository;
        private readonly Lazy<IProcessContext> _processContext;
        private readonly IPluginLogger _pluginLogger;
        /// <summary>
        /// Stays null until DetermineWindowClosingRequired reaches the repository. The combo box
        /// items are projected from this list in order, so GetSelectedProfileId can index it
        /// directly.
        /// </summary>
        private List<FullProfileDescription> _profiles;
        private ScriptDescription _scriptToExecute;
        private bool _wasInitialized = false;
        /// <summary>
        /// Set once the load checks fail; read by CheckClosingCondition from both the timer and
        /// OnGotFocus.
        /// </summary>
        private bool _windowCloseRequested = false;
        private readonly List<IClosingDecorator> _closingDecorators = new List<IClosingDecorator>();

        public ProfileSelection(IFavoriteScriptExecutor favoriteScriptExecutor, ISharedData sharedData,
            IFavoriteScriptManager favoriteScriptManager, IUserNotification userNotification,
            IPluginFileManagement pluginFileManagement, IProfilesRepository profilesRepository, Lazy<IProcessContext> processContext,
            IPluginLogger pluginLogger)
        {
            _favoriteScriptExecutor = favoriteScriptExecutor;
            _sharedData = sharedData;
            _favoriteScriptManager = favoriteScriptManager;
            _userNotification = userNotification;
            _pluginFileManagement = pluginFileManagement;
            _profilesRepository = profilesRepository;
            _processContext = processContext;
            _pluginLogger = pluginLogger;
            InitializeComponent();

            // Ticks every two seconds so a window flagged for closing still closes when no other
            // event arrives.
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            CheckClosingCondition();
        }

        private async void ProfileSelection_Loaded(object sender, RoutedEventArgs e)
        {
            _pluginLogger.Info(LogMessages.ProfileSelectionWindowLoaded);

            // On a repeated Loaded after a close request, Close is called and the _wasInitialized
            // check below then returns.
            if (_windowCloseRequested)
            {
                _pluginLogger.Info(LogMessages.ClosingProfileSelectionWindow);
                Close();
            }

            if (_wasInitialized)
            {
                _pluginLogger.Info(LogMessages.ProfileSelectionWindowAlreadyInitialized);
                return;
            }

            _wasInitialized = true;

            // The result is true when work can continue, so it is inverted into the close flag.
            // The window itself closes later, on the next timer tick or focus.
            var canContinue = await DetermineWindowClosingRequired();

            _windowCloseRequested = !canContinue;

            _pluginLogger.Info(string.Format(LogMessages.ProfileSelectionWindowClosingRequestFinished, canContinue));

            // Null when the script was not accessible. An empty list passes this check, so the
            // window is shown with no items until the close flag closes it.
            if (_profiles == null)
            {
                return;
            }

            ProfileSelectionComboBox.ItemsSource = _profiles.Select(p => p.Name);

            // The profile with the latest LastSelectionDate is preselected. For example, if B was
            // selected after A, B is chosen. The lowest-Id fallback only applies when that
            // profile's Name is null. Setting SelectedItem raises SelectionChanged, which stores a
            // new selection date.
            ProfileSelectionComboBox.SelectedItem =
                _profiles.OrderByDescending(p => p.LastSelectionDate).FirstOrDefault()?.Name
                ?? _profiles.FirstOrDefault(p => p.Id == _profiles.Min(x => x.Id))?.Name;

            // With exactly one profile the window is hidden and the script runs at once.
            // ConfirmClicked then closes the window.
            if (_profiles.Count == 1)
            {
                _pluginLogger.Info(LogMessages.OnlyOneProfileAvailable);
                Hide();
                await ConfirmClicked();
            }
            else
            {
                Activate();

                //This is required to force the window into the front
                Topmost = true;
                Topmost = false;

                Focus();
            }

            _pluginLogger.Info(LogMessages.ProfileSelectionLoadingFinished);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Gives a flagged window another chance to close as soon as it is focused.
            CheckClosingCondition();
        }

        private async Task<bool> DetermineWindowClosingRequired()
        {
            _pluginLogger.Info(LogMessages.IsFavoriteScriptExecutionPossible);
            // The script can be returned even when execution is not possible; whether it is null
            // selects which warning is shown.
            var (favoriteScriptIsAccessible, scriptToExecute) = await _favoriteScriptManager.IsFavoriteScriptExecutionPossible();
            _scriptToExecute = scriptToExecute;
            // Initialized before SaveInputFilesAndNotify uses the file management to copy input
            // files.
            _pluginFileManagement.Initialize(_processContext);
            if (!favoriteScriptIsAccessible)
            {
                if (scriptToExecute == null)
                {
                    _pluginLogger.Warn(LogMessages.FavoriteScriptNotAccessibleWithoutReason);
                    return SaveInputFilesAndNotify(LocalResources.UI_ProfileSelection_NotificationScriptNotAccessibleWithoutReason);
                }

                _pluginLogger.Warn(LogMessages.FavoriteScriptNotAccessibleButPossible);
                return SaveInputFilesAndNotify(LocalResources.UI_ProfileSelection_NotificationScriptNotAccessible);
            }

            // The Id is stored in shared data first, and the repository query then reads it back
            // from DataBaseId.
            _sharedData.DataBaseId = _scriptToExecute.Id;

            _profiles = await _profilesRepository.GetProfiles(_sharedData.DataBaseId.Value);

            if (!_profiles.Any())
            {
                _pluginLogger.Warn(LogMessages.NotProfilesWithinFavoriteScript);
                return SaveInputFilesAndNotify(LocalResources.UI_ProfileSelection_NotificationNoProfilesInFavoriteScript);
            }

            _pluginLogger.Info(LogMessages.ProfileSelectionWindowInitiallyLoaded);

            return true;
        }

        private bool SaveInputFilesAndNotify(string message)
        {
            // Notifies the user, then copies the input files with a FileCopyDecorator. The result
            // is always false, so every caller that returns it flags the window for closing.
            _userNotification.Warn(message, string.Empty, null, false);
            new FileCopyDecorator().ExecuteOperation(_pluginFileManagement, Constants.InputPath);
            return false;
        }

        private void CheckClosingCondition()
        {
            if (_windowCloseRequested)
            {
                Close();
            }
        }

        private long GetSelectedProfileId()
        {
            // Needs a selected item. A SelectedIndex of -1 would make the list indexer throw.
            return _profiles[ProfileSelectionComboBox.SelectedIndex].Id;
        }

        private async Task ConfirmClicked()
        {
            // The chosen profile goes into shared data before the executor runs, and this window
            // is passed along to it.
            _sharedData.ProfileId = GetSelectedProfileId();

            await _favoriteScriptExecutor.ExecuteAsync(this, _processContext, _scriptToExecute);

            Close();
        }

        private async void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            await ConfirmClicked();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Allows to provide decorators which will be executed when the window closes, e.g. to export files or to show an exit notification.
        /// </summary>
        public void DecorateClosing(params IClosingDecorator[] closingDecorators)
        {
            // Decorators accumulate across calls and run in registration order when the window
            // closes.
            _closingDecorators.AddRange(closingDecorators);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            _pluginLogger.Info(LogMessages.ProfileSelectionClosingIsActivated);
            base.OnClosing(e);

            // Initialized again so the decorators get a prepared instance whichever path led to
            // closing. The loop runs even if a Closing handler set e.Cancel.
            _pluginFileManagement.Initialize(_processContext);

            foreach (var closingDecorator in _closingDecorators)
            {
                closingDecorator.ExecuteOperation(_pluginFileManagement, Constants.InputPath);
            }
        }

        private void ProfileSelectionComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _pluginLogger.Info(LogMessages.ProfileSelectionChanged);

            var profileId = GetSelectedProfileId();

            // Waits synchronously for the update on the UI thread. Every selection change,
            // including the programmatic preselection in Loaded, stamps the current local time.
            _profilesRepository.UpdateProfileProperties(profileId,
                lastSelectionDate: DateTime.Now).GetAwaiter().GetResult();
        }
    }
}

/*
 * Shows a dialog where the user enters a profile name for one script, and hands back the accepted
 * name. The initial name is checked in the constructor, each key-up in the field checks it again
 * and updates the Save button, and Save or Enter checks once more and closes only if the name
 * passes. The shared `_isValid` flag carries the result of the repository lookup into the
 * character check. After closing, `GetNewProfileName` returns the accepted name, or an empty
 * string if the dialog was dismissed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using Key = System.Windows.Input.Key;

namespace AutomationModule.XamlTools
{
    public partial class SaveProfileAs
    {
        #region Fields

        private string _currentName;
        private bool _accepted;
        /// <summary>
        /// These are the characters `ValidateCharacters` rejects anywhere in a name.
        /// </summary>
        private readonly char[] _invalidProfileNameChars = { '\\', '/', ':', '?', '<', '>', '*', '|' };
        private readonly IProfilesRepository _profilesRepository;
        /// <summary>
        /// `ValidateObjectName` resets this flag to true and may clear it; `ValidateCharacters`
        /// only ANDs into it, so it must run second.
        /// </summary>
        private bool _isValid;
        private readonly long _scriptId;

        #endregion
        #region Constructor

        public SaveProfileAs(
            long scriptId,
            string profileName,
            IProfilesRepository profilesRepository
        )
        {
            InitializeComponent();
            ProfileNameField.Text = profileName;
            _currentName = profileName;
            _profilesRepository = profilesRepository;
            _scriptId = scriptId;
            // The constructor blocks until the lookup finishes, so Save starts in the right state;
            // the character check is not run here.
            ValidateObjectName(_scriptId, _currentName).GetAwaiter().GetResult();
            ButtonSave.IsEnabled = _isValid;
        }

        private async Task ValidateObjectName(long scriptId, string profileName)
        {
            // Looked up on a pool thread and waited for here, so the callers that wait for this
            // method on the UI thread never wait for a continuation that needs that thread.
            FullProfileDescription profile = 
                Task.Run(() => _profilesRepository.GetProfile(scriptId, profileName)).GetAwaiter().GetResult();
            string message = string.Empty;
            _isValid = true;
            
            // A matching non-default profile shows the in-use message but leaves `_isValid` true,
            // so Save stays usable.
            if (profile != null)
            {
                if (profile.IsDefault)
                {
                    _isValid = false;
                    message = ST.GlobalStrings.ProfileCanNotBeDefault;
                }
                else
                {
                    message = ST.GlobalStrings.ProfileNameInUse;
                }
            }
         
            // The error line is shown only when a message was chosen.
            ProfileNameExistsError.Visibility = message == string.Empty ? Visibility.Collapsed : Visibility.Visible;
            ProfileNameExistsError.Text = message;
        }

        #endregion
        #region Valiadation

        private void ValidateCharacters(string objectname)
        {
            bool valid = objectname.IndexOfAny(_invalidProfileNameChars) == -1;
            InvalidCharacterError.Text = valid ? string.Empty : ST.GlobalStrings.ProfileNameInvalidCharacter;
            InvalidCharacterError.Visibility = valid ? Visibility.Collapsed : Visibility.Visible;
            // ANDing keeps an earlier failure: a name that matches the default profile stays
            // invalid even when its characters pass.
            _isValid = (InvalidCharacterError.Text == string.Empty) && _isValid;
        }

        #endregion

        #region Event handlers

        private void ValidateNameHandler(string objectname)
        {
            // The order matters, because the lookup resets `_isValid` before the character check
            // narrows it.
            ValidateObjectName(_scriptId, objectname).GetAwaiter().GetResult();
            ValidateCharacters(objectname);
        }

        private void ValidateName(object sender, RoutedEventArgs e)
        {
            ValidateNameHandler(ProfileNameField.Text.Trim());
            if (_isValid)
            {
                // The trimmed name is stored before `Close` so that `OnClosed` sees `_accepted`
                // set and keeps it.
                _currentName = ProfileNameField.Text.Trim();
                _accepted = true;
                Close();
            }
        }

        private void CancelName(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region Overrides

        protected override void OnClosed(EventArgs e)
        {
            // Escape, Cancel or the window's close button leave `_accepted` false, so the name
            // becomes empty.
            if (!_accepted)
            {
                _currentName = string.Empty;
            }
            base.OnClosed(e);
        }

        #endregion

        #region Public methods

        public async Task<FullProfileDescription> GetProfileName()
        {
            var profiles = await _profilesRepository.GetProfiles(_scriptId);
            // The match uses `_currentName`, so after a cancel this looks for an empty name;
            // `FirstOrDefault` yields null when nothing matches.
            return profiles.FirstOrDefault(PredicateProfile);
        }

        private void HandleKeyUpOnNameField(object sender, KeyEventArgs e)
        {
            var objectTextBox = sender as TextBox;
            if (objectTextBox == null) return;
            // Space is marked handled and skips validation, which leaves the Save button as it
            // was.
            if (e.Key != Key.Space)
            {
                ValidateNameHandler(objectTextBox.Text.Trim());
                // A whitespace-only entry such as "   " trims to length 0 and disables Save even
                // if `_isValid` is true.
                ButtonSave.IsEnabled = (objectTextBox.Text.Trim().Length > 0) && _isValid;
            }
            else
            {
                e.Handled = true;
                ProfileNameField.Text = objectTextBox.Text;
            }
        }

        public string GetNewProfileName()
        {
            return _currentName;
        }

        private void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            var isEnabled = ButtonSave.IsEnabled;
            switch (key)
            {
                case Key.Escape:
                    CancelName(sender, e);
                    e.Handled = true;
                    break;
                case Key.Return:
                    // Enter acts only when Save is enabled, so the state from the last key-up
                    // decides.
                    if (!isEnabled) break;
                    ValidateName(sender, e);
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Private methods

        private bool PredicateProfile(FullProfileDescription objectdesc)
        {
            // String `==` is ordinal and case-sensitive, so "Fast" does not match "fast".
            return objectdesc.Name == _currentName;
        }

        #endregion
    }
}

/*
 * View model for one licensed module row on the information page, built from ModuleInformation by
 * the static Convert methods. Convert copies the raw fields, then maps the error to a status level
 * and a translated text, and replaces DaysLeft when the module has an error. Only
 * UseFloatingLicense raises change notification; the other properties are meant to be set once at
 * creation. The ToggleUseFloatingLicense command does not change the flag itself but forwards this
 * module to whoever subscribed to ToggleUseFloatingLicenseRequested.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Controls;

namespace Nordeno.Licensing.RegistrationWizard.InformationPage
{
    public class Module : ViewModelBase
    {
        /// <summary>
        /// Backing delegate for the event; the command invokes it with this module, and nothing
        /// happens if no handler is attached.
        /// </summary>
        private Action<Module> _toggleUseFloatingLicenseRequested;

        public string ID { get; set; }
        public string DisplayName { get; set; }
        public string Version { get; set; }
        public string Type { get; set; }
        public string DaysLeft { get; set; }
        public Importance Status { get; set; }
        public string Error { get; set; }
        public event Action<Module> ToggleUseFloatingLicenseRequested
        {
            add => _toggleUseFloatingLicenseRequested += value;
            remove => _toggleUseFloatingLicenseRequested = null;
        }
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so bound views
        /// refresh after a handler flips the flag.
        /// </summary>
        public bool UseFloatingLicense 
        { 
            get => _useFloatingLicense; 
            set
            {
                _useFloatingLicense = value;
                RaisePropertyChanged(nameof(UseFloatingLicense));
            }
        }
        public bool IsSelected { get; set; }

        public ICommand ToggleUseFloatingLicense { get; }

        /// <summary>
        /// Starts as true, but Convert always overwrites it with the value from ModuleInformation.
        /// </summary>
        private bool _useFloatingLicense = true;

        public Module()
        {
            ToggleUseFloatingLicense = new RelayCommand(() => _toggleUseFloatingLicenseRequested?.Invoke(this));
        }

        internal static Module Convert(ModuleInformation information)
        {
            return Convert(information, false);
        }

        internal static Module Convert(ModuleInformation information, bool displayError)
        {
            // DaysLeft is formatted with the invariant culture, so a count such as 30 is always
            // the plain digits "30" whatever the UI culture.
            Module module = new Module
            {
                ID = information.ID,
                DisplayName = information.DisplayName,
                Version = information.Version,
                Type = information.Type.ToString(),
                DaysLeft = information.DaysLeft.ToString(CultureInfo.InvariantCulture),
                Status = ToStatus(information.Error),
                Error = ToErrorText(information),
                UseFloatingLicense = information.UseFloatingLicense
            };

            // For a module with no error the copied day count is kept unchanged.
            if (information.Error == KnownError.None)
            {
                return module;
            }

            // An expired module shows "0" days; every other error, unknown codes included, shows
            // "---" because no day count applies, e.g. NotFound with DaysLeft 12 becomes "---".
            if (information.Error == KnownError.Expired)
            {
                module.DaysLeft = "0";
            }
            else
            {
                module.DaysLeft = "---";
            }

            return module;

            string ToErrorText(ModuleInformation info)
            {
                switch(info.Error)
                {
                    case KnownError.AccessDenied:       return Texts.AccessDenied;
                    case KnownError.Expired:            return Texts.Expired;
                    case KnownError.InUse:              return Texts.InUse;
                    case KnownError.MaxUsersReached:    return Texts.MaxUsersReached;
                    case KnownError.None:               return Texts.OK;
                    case KnownError.NotFound:           return Texts.NotFound;
                    case KnownError.StartsInFuture:     return Texts.StartDateNotReached;
                    // Errors outside the known set show the generic text followed by the raw
                    // ErrorCode, so the code stays visible to the user.
                    default:                            return $"{Texts.UnknownError}: {info.ErrorCode}".FormatWith();
                }                    
            }
            // InUse is treated like no error (Available), while MaxUsersReached and StartsInFuture
            // are only warnings.
            Importance ToStatus(KnownError error)
            {
                switch(error)
                {
                    case KnownError.AccessDenied:       return Importance.Error;  
                    case KnownError.Expired:            return Importance.Error;
                    case KnownError.InUse:              return Importance.Available;
                    case KnownError.MaxUsersReached:    return Importance.Warning;
                    case KnownError.None:               return Importance.Available;
                    case KnownError.NotFound:           return Importance.Error;
                    case KnownError.StartsInFuture:     return Importance.Warning;
                    default:                            return Importance.Unknown;
                }
            }
        }

        internal static Module ConvertDisplayError(ModuleInformation information)
        {
            return Convert(information, true);
        }
    }
}

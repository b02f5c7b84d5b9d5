/*
 * View model for the information page, which shows the licensing state read from the plugin:
 * system ID, activation codes, floating license servers and a sortable module list.
 * LoadInformation reads all of this on a background task and applies it through the view
 * dispatcher, guarded by IsLoading so overlapping loads are skipped. Changes to a module's
 * UseFloatingLicense and removal of a server are written to the plugin and then reloaded.
 * CopyInformation builds a text report for the clipboard and raises HasCopied for a short time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Nordeno.Licensing.RegistrationWizard.Connect;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Behaviors;
using Nordeno.UI.VisualComponents.Controls;

namespace Nordeno.Licensing.RegistrationWizard.InformationPage
{
    // MARK: - Declaration
    
    internal partial class InformationPageViewModel : PageViewModelBase
    {
        public const string PageID = "information";

        public override string ID
        {
            get { return PageID; }
        }
        
        private Context _context;
        private bool _hasCopied;
        private bool _hasValidLicenses;
        private string[] _identificationCodes;
        private bool _isLoading;
        private Uri[] _servers;
        private string _sortBy;
        private SortDirection _sortDirection;
        private string _systemID;
        private Module[] _modules;
        
        /// <summary>
        /// Splits a stored server address into host and port for display; Port keeps a leading
        /// colon, so Address rebuilds host plus port. If Parse yields host srv and port 5000, Port
        /// becomes :5000 and Address becomes srv:5000.
        /// </summary>
        public class Uri
        {
            public string Host { get; private set; }
            public string Port { get; private set; }

            public string Address
            {
                get { return Host + Port; }
            }

            public static Uri Parse(string address)
            {
                var (host, port) = ServerAddressViewModel.Parse(address);
                return new Uri
                {
                    Host = host,
                    Port = $":{port}"
                };
            }

            /// <summary>
            /// Converts each address in order; the array itself must not be null, and
            /// LoadInformation passes an empty array when the plugin returns no servers.
            /// </summary>
            public static Uri[] Parse(string[] addresses)
            {
                return addresses.Select(Parse).ToArray();
            }
        }
    }
    
    // MARK: - Behaviors
    
    internal partial class InformationPageViewModel
    {
        public string[] ActiveIdentificationCodes
        {
            get { return _identificationCodes; }
            private set
            {
                _identificationCodes = value;
                RaisePropertyChanged(nameof(ActiveIdentificationCodes));
            }
        }

        public bool HasCopied
        {
            get { return _hasCopied; }
            set
            {
                _hasCopied = value;
                RaisePropertyChanged(nameof(HasCopied));
            }
        }

        public bool HasValidLicenses
        {
            get { return _hasValidLicenses; }
            set
            {
                _hasValidLicenses = value;
                RaisePropertyChanged(nameof(HasValidLicenses));
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public Module[] Modules
        {
            get { return _modules; }

            set
            {
                // Each handler is removed before it is added, so a module instance that is
                // assigned again does not get a second subscription. HasValidLicenses is refreshed
                // from the plugin on every assignment, and SetModules then sorts and stores the
                // array.
                foreach (var m in value)
                {
                    m.ToggleUseFloatingLicenseRequested -= OnToggleUseFloatingLicenseRequested;
                    m.ToggleUseFloatingLicenseRequested += OnToggleUseFloatingLicenseRequested;
                    m.PropertyChanged -= OnModuleChanged;
                    m.PropertyChanged += OnModuleChanged;
                }

                HasValidLicenses = !_context.Licensing.Plugin.AreAllMainLicensesExpired;
                SetModules(value);
            }
        }

        public Uri[] Servers
        {
            get { return _servers; }
            set
            {
                _servers = value;
                RaisePropertyChanged(nameof(Servers));
                // ShowFLSOptOut depends on Servers, so its change is raised here as well.
                RaisePropertyChanged(nameof(ShowFLSOptOut));
            }
        }

        public bool ShowFLSOptOut
        {
            // A null Servers makes the comparison false, so the opt-out shows only when
            // configuration enables it and at least one server is listed.
            get { return _context.Configuration.Options.EnableFLSOptOut && Servers?.Length > 0; }
        }

        public string SortBy
        {
            get { return _sortBy; }
            set
            {
                _sortBy = value;
                // Re-sorts the current modules at once with the new key; SetModules also raises
                // Modules.
                SetModules(_modules);
                RaisePropertyChanged(nameof(SortBy));
            }
        }

        public SortDirection SortDirection
        {
            get { return _sortDirection; }
            set
            {
                _sortDirection = value;
                // Applies the same re-sort as SortBy, using the new direction.
                SetModules(_modules);
                RaisePropertyChanged(nameof(SortDirection));
            }
        }

        public string SystemID
        {
            get { return _systemID; }
            private set
            {
                _systemID = value;
                RaisePropertyChanged(nameof(SystemID));
            }
        }
    }

    // MARK: - Navigation

    internal partial class InformationPageViewModel
    {
        public override void OnEnter()
        {
            // Each entry reloads the page, unless a load is already running.
            LoadInformation();
        }
    }
    
    // MARK: - Initialization

    internal partial class InformationPageViewModel
    {
        public InformationPageViewModel(Context context)
        {
            _context = context;
            ExitApplication = new RelayCommand(() => { context.Windows.ExitApplication(); });
            CopyToInformationToClipboard = new RelayCommand(() => { CopyInformation(); });
            // Refresh calls the same loader as entering the page.
            Refresh = new RelayCommand(() => { LoadInformation(); });
            RemoveServer = new RelayCommand<Uri>(OnRemoveServer);
        }
    }
    
    // MARK: - Commands
    
    internal partial class InformationPageViewModel
    {
        public ICommand CopyToInformationToClipboard { get; }
        public ICommand ExitApplication { get; }
        public ICommand Refresh { get; }
        public ICommand RemoveServer { get; }
    }
    
    // MARK: - Event Handling
    
    internal partial class InformationPageViewModel
    {
        /// <summary>
        /// Only Module senders and only UseFloatingLicense changes are forwarded. The plugin
        /// receives the module ID, version and new flag, and the page then reloads to show the
        /// result.
        /// </summary>
        private void OnModuleChanged(object sender, PropertyChangedEventArgs args)
        {
            var m = sender as Module;
            if (m == null)
                return;

            if (args.PropertyName != nameof(Module.UseFloatingLicense))
                return;

            _context.Licensing.Plugin.UseFloatingLicense(m.ID, m.Version, m.UseFloatingLicense);
            LoadInformation();
        }

        /// <summary>
        /// When the clicked module is selected, every selected module gets the inverse of the
        /// clicked module's current value, so a mixed selection becomes uniform: if the clicked
        /// module is false and the others are true and false, all become true. An unselected module
        /// is simply toggled. Each change that raises PropertyChanged for UseFloatingLicense
        /// reaches OnModuleChanged, which makes one plugin call per module.
        /// </summary>
        private void OnToggleUseFloatingLicenseRequested(Module module)
        {
            if (module.IsSelected)
            {
                var selected = !module.UseFloatingLicense;
                foreach (var other in Modules.Where(m => m.IsSelected))
                {
                    other.UseFloatingLicense = selected;
                }
            }
            else
            {
                module.UseFloatingLicense = !module.UseFloatingLicense;
            }
        }

        /// <summary>
        /// Runs on a background task because UpdateServers is waited on. The address to drop is
        /// rebuilt from Host and Port, so only a stored entry with exactly that text is removed.
        /// The server list is read back from the plugin and applied, followed by a reload, on the
        /// view dispatcher.
        /// </summary>
        private void OnRemoveServer(Uri server)
        {
            Task.Run(() =>
            {
                var plugin = _context.Licensing.Plugin;
                var address = server.Address;
                PluginExtensions.Try(() =>
                {
                    var servers = plugin.Servers.Where(s => s != address).ToArray();
                    plugin.UpdateServers(servers).Wait();
                    var updated = Uri.Parse(plugin.Servers);
                    _context.ViewDispatcher.Dispatch(() =>
                    {
                        Servers = updated;
                        LoadInformation();
                    });
                });
            });
        }
    }
    
    // MARK: - Logic

    internal partial class InformationPageViewModel
    {
        private void CopyInformation()
        {
            Task.Run(async () =>
            {
                var lf = Environment.NewLine;
                // minimal holds the system ID, the activation codes and the application title and
                // version; it opens the full report and is also passed as the second argument to
                // PluginExtensions.Try.
                var minimal = $"System ID: {SystemID}"                                                     + lf +
                              $"Activation codes: {(ActiveIdentificationCodes == null ? "" : string.Join(", ", ActiveIdentificationCodes))}" + lf +
                              $"Application: {_context.Configuration.Application.Title} " +
                                             $"{_context.Configuration.Application.Version}"              + lf;

                var plugin = _context.Licensing.Plugin;
                var details = PluginExtensions.Try(() =>
                {
                    const string bullet = "\t * ";
                    string result = minimal + lf;
                    // The display name is added in parentheses only when it differs from the
                    // module ID.
                    var modules = plugin.AllModules()
                        .Select(m => $" - Module {m.ID}"                                  +
                                     $"{(m.DisplayName == m.ID ? "" : $" ({m.DisplayName})")}" + lf +
                                     $"{bullet}Version: {m.Version}"                      + lf +
                                     $"{bullet}Expiration date: {m.ExpiresAt}"            + lf +
                                     $"{bullet}Platform: {m.Platform}"                    + lf).ToArray();
                    if (modules.Length != 0)
                        result += $"Modules:{lf}{string.Join("", modules)}{lf}";

                    var servers = plugin.Servers;
                    if (servers != null && servers.Length != 0)
                        result += $"Floating license servers:{lf}" +
                                  $"{string.Join("", servers.Select(s => " - " + s + lf))}{lf}";

                    // A last error is reported only when its code is non-zero.
                    if (plugin.LastError.Code != 0)
                        result += $"Last error code: {plugin.LastError.Code}{lf}";

                    return result;
                }, minimal);
                var information = $"Licensing information:"                                                + lf +
                                  $"{lf}{details}";
                // The clipboard text and HasCopied are set on the view dispatcher; HasCopied goes
                // back to false about 1.5 seconds later.
                _context.ViewDispatcher.Dispatch(() =>
                {
                    information.SetText();
                    HasCopied = true;
                });

                await Task.Delay(TimeSpan.FromSeconds(1.5));
                _context.ViewDispatcher.Dispatch(() =>
                {
                    HasCopied = false;
                });
            });
        }

        private void LoadInformation()
        {
            var plugin = _context.Licensing.Plugin;
            // IsLoading is checked and set on the calling thread and cleared only inside the
            // dispatched update, so a call made while a load is running is dropped, not queued.
            if (IsLoading)
                return;

            IsLoading = true;
            Task.Run(() =>
            {
                // Each value is read through its own TryGet call; a null result is replaced with a
                // fallback when the values are applied below.
                var systemID = plugin.TryGet(p => p.SystemID); 
                var identificationCodes = plugin.TryGet(p => p.ActiveIdentificationCodes);
                var modules = plugin.TryGet(p => p.Modules());
                var servers = plugin.TryGet(p => p.Servers);
                
                _context.ViewDispatcher.Dispatch(() =>
                {
                    // Null values become a fallback text, an empty server list and an empty module
                    // list; activation codes may stay null, and CopyInformation handles that case.
                    SystemID = systemID ?? Texts.UnableToRetrieve;
                    ActiveIdentificationCodes = identificationCodes;
                    Servers = Uri.Parse(servers ?? new string[] { });
                    UpdateModules(modules ?? new ModuleInformation[] { });
                    IsLoading = false;
                });
            });
        }

        private void SetModules(Module[] modules)
        {
            // A null array becomes empty; the sorted result replaces _modules and a change to
            // Modules is raised.
            _modules = GetSortedModules(modules ?? new Module[] { });
            RaisePropertyChanged(nameof(Modules));   
        }
        
        private Module[] GetSortedModules(Module[] modules)
        {
            // Sorts by the column named in SortBy; a null or unknown name returns the array as
            // given. Version and DaysLeft use NaturalOrder.StringComparer, Status uses
            // Comparers.Importance, and Type and DisplayName use the default comparer.
            switch (SortBy)
            {
                case nameof(Module.Type):
                    return GetSortedModules(modules, m => m.Type).ToArray();
                case nameof(Module.DisplayName):
                    return GetSortedModules(modules, m => m.DisplayName).ToArray();

                case nameof(Module.Version):
                    return GetSortedModules(modules, m => m.Version, NaturalOrder.StringComparer).ToArray();
                case nameof(Module.DaysLeft):
                    return GetSortedModules(modules, m => m.DaysLeft, NaturalOrder.StringComparer).ToArray();

                case nameof(Module.Status):
                    return GetSortedModules(modules, m => m.Status, Comparers.Importance).ToArray();
            }

            return modules;
        }
        
        private IOrderedEnumerable<Module> GetSortedModules<TKey>(Module[] modules, Func<Module, TKey> key)
        {
            // Only Descending reverses the order; any other SortDirection value sorts ascending.
            return SortDirection == SortDirection.Descending
                ? modules.OrderByDescending(key)
                : modules.OrderBy(key);
        }

        private IOrderedEnumerable<Module> GetSortedModules<TKey>(Module[] modules, Func<Module, TKey> key, IComparer<TKey> comparer)
        {
            return SortDirection == SortDirection.Descending
                ? modules.OrderByDescending(key, comparer)
                : modules.OrderBy(key, comparer);
        }
    }
    
    // MARK: - Update
    
    internal partial class InformationPageViewModel
    {
        public void UpdateModules(ModuleInformation[] modules)
        {
            // Each entry is converted with Module.ConvertDisplayError and assigned through the
            // Modules setter, which subscribes the handlers, refreshes HasValidLicenses and sorts.
            Modules = modules.Select(Module.ConvertDisplayError).ToArray();
        }
    }
}

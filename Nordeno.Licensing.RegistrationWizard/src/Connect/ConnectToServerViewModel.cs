/*
 * Backs the wizard step where the user lists license server addresses, one ServerAddressViewModel
 * row per address. Whenever rows are added or removed, or change host or status, AddressChanged
 * flags repeated addresses as errors and tells the shared navigation to re-check Next. Reset
 * reloads the rows from the licensing plugin. Next submits the rows with Good status to the plugin
 * and moves to the result step with the returned handle. Both paths announce their list through
 * AddressesUpdated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.Licensing.RegistrationWizard.Wizard;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    internal class ConnectToServerViewModel : PageViewModelBase, IWizardNavigation
    {
        private Context _context;
        private INavigation _navigation;
        private ObservableCollection<ServerAddressViewModel> _addresses;
        private LastUpdateViewModel _loading;

        public const string PageID = "connectToServer";
        public override string ID
        {
            get { return PageID; }
        }
        
        public ConnectToServerViewModel(Context context, INavigation navigation)
        {
            _context = context;
            _navigation = navigation;
            _addresses = new ObservableCollection<ServerAddressViewModel>();
            // The view only gets a read-only wrapper, so the rows are changed through _addresses
            // inside this class.
            Addresses = new ReadOnlyObservableCollection<ServerAddressViewModel>(_addresses);
            AddAddress = new RelayCommand(() => { AddToAddresses(NewAddress); });
            _loading = new LastUpdateViewModel(_context.ViewDispatcher);
        }
        
        public ReadOnlyObservableCollection<ServerAddressViewModel> Addresses { get; }

        public event Action<string[]> AddressesUpdated
        {
            add { _addressesUpdated += value; }
            remove { _addressesUpdated -= value; }
        }
        
        public void Reset()
        {
            // Cleared at once so the old rows are not shown while the server list loads.
            _addresses.Clear();
            _loading.Do<string[]>(update =>
            {
                try
                {

                    var servers = _context.Licensing.Plugin.Servers;
                    // Announces the stored list so the owning page records it, even if the user
                    // never edits it.
                    _addressesUpdated?.Invoke(servers);
                    return servers;
                }
                catch (PluginException)
                {
                }
                catch (Exception)
                {
                }

                // Reached when reading the servers throws; the empty array makes the second
                // delegate add one blank row.
                return Array.Empty<string>();
            }, servers =>
            {
                // Cleared again so the rebuilt list holds only the loaded servers.
                _addresses.Clear();
                foreach (var address in servers)
                {
                    AddToAddresses(address);
                }

                if (servers.Length == 0)
                {
                    AddToAddresses(NewAddress);
                }
            });
        }

        public ICommand AddAddress { get; }

        public LastUpdateViewModel Loading
        {
            get { return _loading; }
        }
        
        /// <summary>
        /// Returns false as soon as any row is in error and applicable for updates; otherwise
        /// returns true only if at least one row is Good. A Good row plus an error row that is not
        /// applicable for updates gives true; an empty list gives false.
        /// </summary>
        public bool IsNextEnabled
        {
            get
            {
                var hasValidAddress = false;
                foreach (var a in Addresses)
                {
                    if (a.Status == Importance.Error && a.IsApplicableForUpdates)
                        return false;

                    if (a.Status == Importance.Good)
                        hasValidAddress = true;
                }

                return hasValidAddress;
            }
        }

        public void Back()
        {
        }

        public void Next()
        {
            // Only Good rows are sent; rows in any other state, including errors not applicable
            // for updates, are left out.
            var addresses = Addresses.Where(a => a.Status == Importance.Good).Select(a => a.Address).ToArray();
            _addressesUpdated?.Invoke(addresses);
            var handle = _context.Licensing.Plugin.UpdateServers(addresses);
            _navigation.NavigateToResultPage(handle);
        }

        /// <summary>
        /// The first occurrence of an address is kept and each later equal one is flagged as a
        /// duplicate with Error status; for rows a, b, a only the third row is flagged. Addresses
        /// are compared by exact string equality.
        /// </summary>
        private void AddressChanged()
        {
            var known = new List<string>();
            foreach (var a in _addresses)
            {
                a.IsDuplicate = known.Contains(a.Address);
                if (a.IsDuplicate)
                {
                    a.Status = Importance.Error;
                    continue;
                }

                known.Add(a.Address);
            }

            _navigation.NotifyNextEnabledChanged();
        }

        private void AddToAddresses(string address)
        {
            var vm = new ServerAddressViewModel(_context.ViewDispatcher, _context.Licensing.Plugin){ Address = address };
            // Deleting the last row adds a fresh blank one, so deleting rows cannot leave the list
            // empty.
            vm.DeleteRequested += () =>
            {
                _addresses.Remove(vm);
                if (_addresses.Count == 0)
                {
                    AddToAddresses(NewAddress);
                }
                AddressChanged();
            };
            vm.PropertyChanged += OnAddressPropertyChanged;
            _addresses.Add(vm);
            AddressChanged();

            // Only rows whose text equals NewAddress take focus, such as rows from AddAddress or
            // the blank row added after an empty load.
            if (address == NewAddress)
                vm.HasFocus = true;
        }
        
        private void OnAddressPropertyChanged(object a, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Changes to any other row property do not re-run the duplicate check.
            if (args.PropertyName == nameof(ServerAddressViewModel.Host) || args.PropertyName == nameof(ServerAddressViewModel.IsDuplicate) || args.PropertyName == nameof(ServerAddressViewModel.Status))
                AddressChanged();
        }
        
        public const string NewAddress = ":7000";

        private event Action<string[]> _addressesUpdated;
    }
}

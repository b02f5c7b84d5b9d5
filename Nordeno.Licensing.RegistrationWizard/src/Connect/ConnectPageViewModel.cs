/*
 * Hosts a two-step wizard inside the connect page: a server-entry step and a result step, which
 * share one Navigation object built on the wizard's page list. Entering the page resets the server
 * step and shows it first. The server step reports address lists through AddressesUpdated, and the
 * latest list is kept so that leaving the page pushes it to the licensing plugin.
 */
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.Licensing.RegistrationWizard.Wizard;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    internal class ConnectPageViewModel : PageViewModelBase
    {
        public const string PageID = "connect";
        public override string ID
        {
            get { return PageID; }
        }
        
        private Context _context;
        private ConnectToServerViewModel _connectToServer;
        private string[] _activeAddresses;
        
        public ConnectPageViewModel(Context context, IMainNavigation mainNavigation)
        {
            _context = context;
            
            Wizard = new WizardViewModel();
            // On every page switch the wizard recomputes its first and last flags from the page ID
            // and re-reads the Next state of the page that is now current.
            Wizard.Pages.CurrentChanged += (sender, page) =>
            {
                Wizard.IsFirstPage = page.ID == ConnectToServerViewModel.PageID;
                Wizard.IsLastPage = page.ID == ConnectResultViewModel.PageID;
                Wizard.IsNextEnabled = Wizard.CurrentPage.IsNextEnabled;
            };

            var navigation = new Navigation(Wizard.Pages);
            navigation.NextEnabledChanged += () => { Wizard.NotifyNextEnabledChanged(); };
            _connectToServer = Wizard.AddPage<ConnectToServerViewModel>(new ConnectToServerViewModel(_context, navigation), true);
            Wizard.AddPage<ConnectResultViewModel>(new ConnectResultViewModel(_context, mainNavigation, navigation), false);

            _connectToServer.AddressesUpdated += addresses =>
            {
                _activeAddresses = addresses;
            };
        }

        public WizardViewModel Wizard { get; }

        public override void OnEnter()
        {
            _connectToServer.Reset();
            Wizard.Pages.NavigateTo(ConnectToServerViewModel.PageID);
        }

        public override void OnLeave(IPage target)
        {
            var addresses = _activeAddresses;
            // Nothing is pushed when no list was reported or the reported list is empty, so an
            // empty list does not replace the plugin's servers here.
            if (addresses == null || addresses.Length == 0)
                return;

            _context.Licensing.Plugin.UpdateServers(addresses);
        }
    }
}

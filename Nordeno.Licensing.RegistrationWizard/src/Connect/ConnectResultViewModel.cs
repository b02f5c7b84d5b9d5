/*
 * Result step of the connect wizard, built on ShowResultViewModel. It starts with a single
 * in-progress result and sends Back to the server-entry step. It relays its own IsNextEnabled
 * changes through the shared navigation so the wizard re-reads its Next state.
 */
using System.ComponentModel;
using Nordeno.Licensing.RegistrationWizard.Activation;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    internal class ConnectResultViewModel : ShowResultViewModel
    {
        private INavigation _navigation;

        public const string PageID = "connectResult";
        public override string ID
        {
            get { return PageID; }
        }

        public ConnectResultViewModel(Context context, IMainNavigation mainNavigation, INavigation navigation) : base(context, mainNavigation)
        {
            _navigation = navigation;
            PropertyChanged += OnPropertyChanged;
        }

        public override void Back()
        {
            _navigation.NavigateToConnectPage();
        }

        protected override void Init()
        {
            Results = new RegistrationResult[] { new RegistrationInProgress() };
        }
        
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The property is matched by its literal name, so renaming IsNextEnabled would stop
            // this relay without any error.
            if (args.PropertyName == "IsNextEnabled")
                _navigation.NotifyNextEnabledChanged();
        }
    }
}

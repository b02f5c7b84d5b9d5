/*
 * Adapts the wizard's page list to the connect steps. It navigates by page ID, passes a
 * registration handle to the result step, and rebroadcasts Next-state changes from either step to
 * its subscribers, here ConnectPageViewModel.
 */
using System;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    internal class Navigation : INavigation
    {
        private IPageNavigation _navigation;

        public Navigation(IPageNavigation navigation)
        {
            _navigation = navigation;
        }

        // MARK: - API
        
        public event Action NextEnabledChanged
        {
            add { _nextEnabledChanged += value; }
            remove { _nextEnabledChanged -= value; }
        }
        
        public void NavigateToConnectPage()
        {
            _navigation.NavigateTo(ConnectToServerViewModel.PageID);
        }

        public void NavigateToResultPage(IRegistrationHandle handle)
        {
            _navigation.NavigateTo(ConnectResultViewModel.PageID, handle);
        }

        public void NotifyNextEnabledChanged()
        {
            // The null-conditional call means a notification with no subscribers does nothing.
            _nextEnabledChanged?.Invoke();
        }

        // MARK: - Data
        
        private event Action _nextEnabledChanged;
    }
}

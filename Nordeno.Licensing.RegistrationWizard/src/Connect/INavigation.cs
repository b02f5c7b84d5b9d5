using System;
using Nordeno.Licensing.RegistrationWizard.Licensing;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    /// <summary>
    /// Moves between the steps of connecting to licence servers.
    /// </summary>
    internal interface INavigation
    {
        event Action NextEnabledChanged;

        void NavigateToConnectPage();

        void NavigateToResultPage(IRegistrationHandle handle);

        void NotifyNextEnabledChanged();
    }
}

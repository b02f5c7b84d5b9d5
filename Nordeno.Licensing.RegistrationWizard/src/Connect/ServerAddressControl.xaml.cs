/*
 * Code-behind for the WPF control that shows one server address row; the constructor only loads
 * its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    public partial class ServerAddressControl : UserControl
    {
        public ServerAddressControl()
        {
            InitializeComponent();
        }
    }
}

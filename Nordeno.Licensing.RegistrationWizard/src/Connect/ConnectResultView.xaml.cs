/*
 * Code-behind for the connect result step's WPF user control; the constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Nordeno.Licensing.RegistrationWizard.Activation;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    public partial class ConnectResultView : UserControl
    {
        public ConnectResultView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the connect page's WPF user control; its constructor only calls
 * InitializeComponent to load the XAML markup, and the class holds no other logic or state.
 */
using System.Windows;
using System.Windows.Controls;
using Nordeno.Licensing.RegistrationWizard.Activation;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.Licensing.RegistrationWizard.Wizard;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Behaviors;
using Nordeno.UI.VisualComponents.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    public partial class ConnectPageView : UserControl
    {
        public ConnectPageView()
        {
            InitializeComponent();
        }
    }
}

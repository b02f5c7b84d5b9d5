/*
 * User control for the module list, exposing Modules and ShowFLSOptOut as dependency properties so
 * the page can bind them; the CLR wrappers only read and write through the WPF property system.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nordeno.Licensing.RegistrationWizard.InformationPage
{
    /// <summary>
    /// Interaction logic for ModulesControl.xaml
    /// </summary>
    public partial class ModulesControl : UserControl
    {
        public ModulesControl()
        {
            InitializeComponent();
        }

        public Module[] Modules
        {
            get { return this.GetValue(ModulesProperty) as Module[]; }
            set { this.SetValue(ModulesProperty, value); }
        }

        public bool ShowFLSOptOut
        {
            // The unboxing cast works because the property is registered as bool with default
            // false.
            get { return (bool)this.GetValue(ShowFLSOptOutProperty); }
            set { this.SetValue(ShowFLSOptOutProperty, value); }
        }

        /// <summary>
        /// The default empty array is one instance shared by every ModulesControl until a value is
        /// set, so Modules returns an empty array, not null, before binding.
        /// </summary>
        public static readonly DependencyProperty ModulesProperty =
            DependencyProperty.Register("Modules", typeof(Module[]), typeof(ModulesControl), new PropertyMetadata(new Module[0]));
        public static readonly DependencyProperty ShowFLSOptOutProperty =
            DependencyProperty.Register("ShowFLSOptOut", typeof(bool), typeof(ModulesControl), new PropertyMetadata(false));
    }
}

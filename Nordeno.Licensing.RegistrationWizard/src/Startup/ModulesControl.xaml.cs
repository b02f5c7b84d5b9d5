/*
 * User control exposing a Modules dependency property for binding a Module array.
 */
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using System.Windows;
using System.Windows.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	/// <summary>
	/// Interaction logic for ModulesControl.xaml
	/// </summary>
	public partial class ModulesControl : UserControl
	{
		/// <summary>
		/// The default empty array is one instance shared by every control.
		/// </summary>
		public static readonly DependencyProperty ModulesProperty = DependencyProperty.Register(
			"Modules",
			typeof(Module[]),
			typeof(ModulesControl),
			new PropertyMetadata(new Module[] {  }));

		public ModulesControl()
		{
			InitializeComponent();
		}

		public Module[] Modules
		{
			// A value that isn't a Module array reads back as null.
			get { return GetValue(ModulesProperty) as Module[]; }
			set { SetValue(ModulesProperty, value); }
		}
	}
}

/*
 * Code-behind for the activation page; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Activation
{
	public partial class ActivationPageView : UserControl
	{
		public ActivationPageView()
		{
			InitializeComponent();
		}
	}
}

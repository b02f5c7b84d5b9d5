/*
 * Code-behind for the information page, whose constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Nordeno.Licensing.RegistrationWizard.InformationPage
{
    /// <summary>
    /// Interaction logic for InformationPageView.xaml
    /// </summary>
    public partial class InformationPageView : UserControl
    {
        public InformationPageView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Hosts the Installation user control, whose constructor only loads the layout defined in its
 * markup.
 */
namespace Bootstrapper
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Installation.xaml
    /// </summary>
    public partial class Installation : UserControl
    {
		#region Constructor
		public Installation()
		{
			this.InitializeComponent();
		}
        #endregion
    }
}

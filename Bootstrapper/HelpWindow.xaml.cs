namespace Bootstrapper
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        #region Constructor
        public HelpWindow()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}

namespace Bootstrapper
{
    using System.Windows;

    /// <summary>
    /// Lets the user choose the language of the setup.
    /// </summary>
    public partial class LanguageSelectionWindow : Window
    {
        public LanguageSelectionWindow()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Shows a WPF window bound to a MissingLicenseViewModel built from the context and main modules,
 * exposes it through IWindow by forwarding to Window's own members, and reports its closing to the
 * context's window list.
 */
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using System;
using System.Windows;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
    public partial class MaximumUsersReachedWindow : Window, IWindow
    {
        #region Fields

        /// <summary>
        /// Kept only so OnClosed can reach the context's window list.
        /// </summary>
        private Context _context;

        #endregion

        #region Constructors

        internal MaximumUsersReachedWindow(Context context, BasicModuleInformation[] mainModules)
        {
            InitializeComponent();
            _context = context;
            DataContext = new MissingLicenseViewModel(context, mainModules);
        }

        #endregion

        #region IWindow

        void IWindow.Close()
        {
            Close();
        }

        void IWindow.Hide()
        {
            Hide();
        }

        bool IWindow.IsVisible => IsVisible;

        /// <summary>
        /// Runs once the window has closed, whether IWindow.Close or the user closed it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _context.Windows.NotifyWindowClosing();
        }

        #endregion
    }
}

/*
 * Window shown when a license is missing. It binds to a MissingLicenseViewModel built from the
 * main modules. When closed, it tells the Windows tracker, which starts the exit notification
 * unless another window is being opened.
 */
using System;
using System.Windows;
using Console = System.Diagnostics.Debug;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	/// <summary>
	/// Interaction logic for MissingLicenseWindow.xaml
	/// </summary>
	public partial class MissingLicenseWindow : Window, IWindow
	{
		private Context _context;

        internal MissingLicenseWindow(Context context, BasicModuleInformation[] mainModules)
		{
			InitializeComponent();

			_context = context;
			DataContext = new MissingLicenseViewModel(context, mainModules);
		}

		protected override void OnClosed(EventArgs e)
		{
			_context.Windows.NotifyWindowClosing();
		}
	}
}

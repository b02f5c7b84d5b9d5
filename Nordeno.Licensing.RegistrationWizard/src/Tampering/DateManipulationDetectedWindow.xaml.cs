/*
 * Shows the date-manipulation message in a window titled with the configured application title.
 * Its close button ends the whole application, and once the window has closed by any means it
 * reports the closing to the wizard's window set.
 */
using System;
using System.Windows;
using Nordeno.Licensing.RegistrationWizard.Navigation;

namespace Nordeno.Licensing.RegistrationWizard.Tampering
{
	public partial class DateManipulationDetectedWindow : Window, IWindow
	{
		private readonly Context _context;

		internal DateManipulationDetectedWindow(Context context)
		{
			InitializeComponent();
			_context = context;
			Title = context.Configuration.Application.Title;
		}

		private void OnClose(object sender, RoutedEventArgs e) => _context.Windows.ExitApplication();

		protected override void OnClosed(EventArgs e)
		{
			_context.Windows.NotifyWindowClosing();
		}
	}
}

/*
 * Renewal window that stays transparent until its view model finishes loading. The Initialized
 * handler is attached before Initialize starts the background work, and closing the window
 * notifies the Windows tracker.
 */
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using Nordeno.Licensing.RegistrationWizard.Modal;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	/// <summary>
	/// Interaction logic for RenewalWindow.xaml
	/// </summary>
	public partial class RenewalWindow : Window, IWindow
	{
		private Context _context;

		internal RenewalWindow(Context context)
		{
			InitializeComponent();

			_context = context;

			var model = new RenewalViewModel(context);
			// Reveals the window once the data has arrived.
			model.Initialized += () => { Opacity = 1; };
			model.Initialize();

			Opacity = 0;
			DataContext = model;
		}

		protected override void OnClosed(EventArgs e)
		{
			_context.Windows.NotifyWindowClosing();
		}
	}
}

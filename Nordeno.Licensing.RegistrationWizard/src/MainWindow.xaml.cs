/*
 * Builds the wizard window, which holds the information, activation and connect pages in one pages
 * view model and switches between them by page ID. The constructor registers the three pages,
 * binds them as the data context and then opens on the information page or the activation page.
 * The window passes itself to the activation and connect pages so they can navigate, and the menu
 * handlers use the same NavigateTo.
 */
using System;
using System.Windows;
using Nordeno.Licensing.RegistrationWizard.Activation;
using Nordeno.Licensing.RegistrationWizard.Connect;
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using Nordeno.Licensing.RegistrationWizard.Navigation;

namespace Nordeno.Licensing.RegistrationWizard
{
	/// <summary>
	/// The wizard's main window: the licence information, activation and licence server pages.
	/// </summary>
	public partial class MainWindow : Window, IWindow, IMainNavigation
	{
		private readonly Context _context;
		private readonly PagesViewModel _pages = new PagesViewModel();

		internal MainWindow(Context context, bool showInformationPage)
		{
			InitializeComponent();
			_context = context;
			Title = context.Configuration.Application.Title;
			_pages.AddPage(new InformationPageViewModel(context));
			_pages.AddPage(new ActivationPageViewModel(context, this));
			_pages.AddPage(new ConnectPageViewModel(context, this));
			DataContext = _pages;
			NavigateTo(showInformationPage ? InformationPageViewModel.PageID : ActivationPageViewModel.PageID);
		}

		public void NavigateTo(string pageID)
		{
			_pages.NavigateTo(pageID);
		}

		private void OnInformation(object sender, RoutedEventArgs e) => NavigateTo(InformationPageViewModel.PageID);

		private void OnActivation(object sender, RoutedEventArgs e) => NavigateTo(ActivationPageViewModel.PageID);

		private void OnConnect(object sender, RoutedEventArgs e) => NavigateTo(ConnectPageViewModel.PageID);

		protected override void OnClosed(EventArgs e)
		{
			// Tells the context's shared window tracker that this window has closed.
			_context.Windows.NotifyWindowClosing();
		}
	}
}

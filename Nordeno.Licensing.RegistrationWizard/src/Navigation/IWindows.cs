using System;
using Nordeno.Licensing.RegistrationWizard.Licensing;

namespace Nordeno.Licensing.RegistrationWizard.Navigation
{
	/// <summary>
	/// Opens the top-level windows of the wizard, one at a time, and ends it.
	/// </summary>
	interface IWindows
	{
		event Action ExitingApplication;

		void ExitApplication();
		void OpenMain();
		void OpenMain(bool showInformationPage);
		void OpenMaximumUsersReached(BasicModuleInformation[] mainModules);
		void OpenMissingLicense(BasicModuleInformation[] mainModules);
		void OpenRenewal();
		void OpenTamperingDetected();
		void OpenTamperingReset();
		void NotifyWindowClosing();
	}

	/// <summary>
	/// A top-level window of the wizard.
	/// </summary>
	interface IWindow
	{
		void Close();
		void Hide();
		bool IsVisible { get; }
	}

	/// <summary>
	/// Moves between the pages of a set.
	/// </summary>
	interface IPageNavigation
	{
		void NavigateTo(string id, object state = null);
	}
}

namespace Nordeno.Licensing.RegistrationWizard
{
	/// <summary>
	/// Moves between the main pages of the wizard: information, activation and licence servers.
	/// </summary>
	interface IMainNavigation
	{
		void NavigateTo(string pageID);
	}
}

/*
 * Holds the help window's title text and its Close command.
 */
namespace Bootstrapper.ViewModel
{
	/// <summary>
	/// Data model for the UI of the help window.
	/// </summary>
	public sealed class HelpWindow
	{
		public string Title { get; set; }

		public RelayCommand Close { get; set; }
	}
}

/*
 * Base view model for startup windows. It reads the application title from configuration; Proceed
 * opens the main window through the Windows tracker, and RemindMeLater starts application exit.
 */
using System.Windows.Input;
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	internal class StartupViewModel : ViewModelBase
	{
		protected Context _context;

		public StartupViewModel(Context context)
		{
			_context = context;

			ApplicationTitle = _context.Configuration.Application.Title;
			Proceed = new RelayCommand(() => { _context.Windows.OpenMain(); });
            RemindMeLater = new RelayCommand(() => { context.Windows.ExitApplication(); });
		}

		public string ApplicationTitle { get; set; }
		public ICommand Proceed { get; private set; }
		public ICommand RemindMeLater { get; private set; }
	}
}

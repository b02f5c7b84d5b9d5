/*
 * Base for pages that run a registration in the background and show its results. Show disables
 * Next and lets the subclass put up a placeholder through Init. It then waits for the handle on a
 * pool thread and passes the results and the re-enabled Next back through the view dispatcher.
 * OnEnter clears earlier results and starts Show when the navigation state is a registration
 * handle.
 */
using System.Threading.Tasks;
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.Licensing.RegistrationWizard.Wizard;

namespace Nordeno.Licensing.RegistrationWizard.Activation
{
	/// <summary>
	/// A page that shows the results of a registration once it has ended; Next goes to the licence information.
	/// </summary>
	internal abstract class ShowResultViewModel : PageViewModelBase, IWizardNavigation
	{
		protected readonly Context _context;
		private readonly IMainNavigation _mainNavigation;
		private RegistrationResult[] _results;
		private bool _isNextEnabled;

		protected ShowResultViewModel(Context context, IMainNavigation mainNavigation)
		{
			_context = context;
			_mainNavigation = mainNavigation;
		}

		public RegistrationResult[] Results { get { return _results; } set { _results = value; RaisePropertyChanged(nameof(Results)); } }

		public bool IsNextEnabled { get { return _isNextEnabled; } private set { _isNextEnabled = value; RaisePropertyChanged(nameof(IsNextEnabled)); } }

		public virtual void Back()
		{
		}

		public virtual void Next()
		{
			_mainNavigation.NavigateTo(InformationPageViewModel.PageID);
		}

		/// <summary>
		/// Shows what stands while the registration runs.
		/// </summary>
		protected abstract void Init();

		public override void OnEnter(IPage source, object state)
		{
			Results = null;
			IsNextEnabled = false;
			if (state is IRegistrationHandle handle)
				Show(handle);
		}

		protected void Show(IRegistrationHandle handle)
		{
			IsNextEnabled = false;
			Init();
			// Wait blocks, so it runs off the UI thread. Results and IsNextEnabled are set inside
			// Dispatch because their change notifications reach the view.
			Task.Run(() =>
			{
				handle.Wait();
				_context.ViewDispatcher.Dispatch(() =>
				{
					Results = handle.Results;
					IsNextEnabled = true;
				});
			});
		}
	}
}

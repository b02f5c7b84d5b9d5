using System.Windows.Input;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard.Wizard
{
	/// <summary>
	/// Steps that follow one another, with Back and Next.
	/// </summary>
	interface IWizardNavigation
	{
		bool IsNextEnabled { get; }

		void Back();

		void Next();
	}

	/// <summary>
	/// A wizard of pages: the current page, whether it is the first or last, and the Back and Next commands.
	/// </summary>
	internal class WizardViewModel : ViewModelBase
	{
		private bool _isFirstPage;
		private bool _isLastPage;
		private bool _isNextEnabled;

		public WizardViewModel()
		{
			Pages = new PagesViewModel();
			Pages.CurrentChanged += (sender, page) => RaisePropertyChanged(nameof(CurrentPage));
			BackCommand = new RelayCommand(() => CurrentPage?.Back());
			NextCommand = new RelayCommand(() => CurrentPage?.Next());
		}

		public PagesViewModel Pages { get; }

		public IWizardNavigation CurrentPage => Pages.Current as IWizardNavigation;

		public ICommand BackCommand { get; }

		public ICommand NextCommand { get; }

		public bool IsFirstPage { get { return _isFirstPage; } set { _isFirstPage = value; RaisePropertyChanged(nameof(IsFirstPage)); } }

		public bool IsLastPage { get { return _isLastPage; } set { _isLastPage = value; RaisePropertyChanged(nameof(IsLastPage)); } }

		public bool IsNextEnabled { get { return _isNextEnabled; } set { _isNextEnabled = value; RaisePropertyChanged(nameof(IsNextEnabled)); } }

		public T AddPage<T>(T page, bool makeCurrent) where T : IPage
		{
			return Pages.AddPage(page, makeCurrent);
		}

		public void NotifyNextEnabledChanged()
		{
			IsNextEnabled = CurrentPage?.IsNextEnabled ?? false;
		}
	}
}

using System;
using System.Threading.Tasks;

namespace Nordeno.UI.MVVM
{
	/// <summary>
	/// Runs updates in the background and applies only the last one asked for; busy while it runs.
	/// </summary>
	public class LastUpdateViewModel : ViewModelBase
	{
		private readonly ViewDispatcher _dispatcher;
		private int _lastUpdate;
		private bool _isBusy;

		public LastUpdateViewModel(ViewDispatcher dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			private set { _isBusy = value; RaisePropertyChanged(nameof(IsBusy)); }
		}

		/// <param name="work">Runs in the background with the number of its update.</param>
		/// <param name="done">Runs on the views' thread with the result, unless a later update was asked for.</param>
		public void Do<T>(Func<int, T> work, Action<T> done)
		{
			var update = ++_lastUpdate;
			IsBusy = true;
			Task.Run(() =>
			{
				var result = work(update);
				_dispatcher.Dispatch(() =>
				{
					if (update != _lastUpdate)
						return;

					done(result);
					IsBusy = false;
				});
			});
		}
	}
}

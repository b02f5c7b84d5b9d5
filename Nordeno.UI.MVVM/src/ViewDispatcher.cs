using System;
using System.Windows.Threading;

namespace Nordeno.UI.MVVM
{
	/// <summary>
	/// Hands work to the thread of the views.
	/// </summary>
	public class ViewDispatcher
	{
		private readonly Dispatcher _dispatcher;

		public ViewDispatcher(Dispatcher dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public void Dispatch(Action action)
		{
			_dispatcher.BeginInvoke(action);
		}
	}
}

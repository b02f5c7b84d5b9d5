using System;
using System.Threading.Tasks;

namespace Nordeno.UI.MVVM
{
	public static class Delay
	{
		private static readonly TimeSpan _delay = TimeSpan.FromMilliseconds(100);

		/// <summary>
		/// Runs <paramref name="before"/> at once, then <paramref name="work"/> in the background a moment later,
		/// so that the views can show what <paramref name="before"/> changed, then <paramref name="after"/> on the views' thread.
		/// </summary>
		public static void Run(ViewDispatcher dispatcher, Action work, Action before, Action after)
		{
			before();
			Task.Run(async () =>
			{
				await Task.Delay(_delay);
				work();
				dispatcher.Dispatch(after);
			});
		}
	}
}

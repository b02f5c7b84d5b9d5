namespace Nordeno.PluginSystem
{
	using System;
	using System.Threading.Tasks;


	/// <summary>
	/// Runs scheduled actions one at a time, in order, on the thread pool.
	/// </summary>
	public sealed class SerialTaskExecutor : IDisposable
	{
		private readonly object _thisLock = new object();
		private Task _last = Task.FromResult(0);

		public event Action<Exception> Failed;

		public void ScheduleAction(Action action)
		{
			lock (_thisLock)
			{
				_last = _last.ContinueWith(prior =>
				{
					try
					{
						action();
					}
					catch (Exception exception)
					{
						var failed = Failed;
						if (failed != null)
						{
							failed(exception);
						}
					}
				}, TaskScheduler.Default);
			}
		}

		/// <summary>
		/// Waits for the scheduled actions to finish.
		/// </summary>
		public void Dispose()
		{
			Task last;
			lock (_thisLock)
			{
				last = _last;
			}

			last.Wait();
		}
	}
}

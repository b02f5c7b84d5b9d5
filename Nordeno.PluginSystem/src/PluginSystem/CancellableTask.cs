/*
 * Runs one background action at a time and lets the caller cancel it and wait for it to stop. Each
 * Start call creates a fresh CancellationTokenSource and a task that shares its token. Cancel
 * signals that token, blocks until the task ends, and then disposes both, so the object can be
 * started again.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;


	public sealed class CancellableTask : IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			Cancel();
		}

		#endregion

		/// <summary>
		/// Throws if the previous task has not completed. Otherwise Cancel first disposes the
		/// finished task and its source before new ones replace them.
		/// </summary>
		public void Start(Action action, TaskCreationOptions options = TaskCreationOptions.None)
		{
			if (IsRunning)
			{
				throw new InvalidOperationException("Other task is already running.");
			}

			Cancel();
			_cancel = new CancellationTokenSource();
			_task = Task.Factory.StartNew(action, _cancel.Token, options, TaskScheduler.Default);
		}

		public void Start(Action<CancellationToken> action, TaskCreationOptions options = TaskCreationOptions.None)
		{
			if (IsRunning)
			{
				throw new InvalidOperationException("Other task is already running.");
			}

			Cancel();
			_cancel = new CancellationTokenSource();
			// The action gets the same token as the task, so it can watch for cancellation and
			// stop cooperatively.
			_task = Task.Factory.StartNew(() => action(_cancel.Token), _cancel.Token, options, TaskScheduler.Default);
		}

		public void Cancel()
		{
			if (_cancel != null)
			{
				if (_task != null)
				{
					_cancel.Cancel();
					try
					{
						// Wait throws AggregateException when the task was cancelled or faulted;
						// that case is swallowed here so cleanup still runs.
						_task.Wait();
					}
					catch (AggregateException)
					{
					}

					_task.Dispose();
					_task = null;
				}

				_cancel.Dispose();
				_cancel = null;
			}
		}

		public bool IsRunning
		{
			get { return _task != null && !_task.IsCompleted; }
		}

		private Task _task;
		private CancellationTokenSource _cancel;
	}
}

using System;

namespace Nordeno.UI.MVVM
{
	/// <summary>
	/// Runs the tasks given to it one at a time, each on its caller's thread.
	/// </summary>
	public class TaskQueue
	{
		private readonly object _lock = new object();

		public T RunSync<T>(Func<T> task)
		{
			lock (_lock)
			{
				return task();
			}
		}
	}
}

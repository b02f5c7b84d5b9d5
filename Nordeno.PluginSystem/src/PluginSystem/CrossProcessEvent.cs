namespace Nordeno.PluginSystem
{
	using System;
	using System.IO;
	using System.Threading;


	/// <summary>
	/// Manual-reset events named across processes. Under Mono a named event is seen only inside its
	/// own process, so there each one is a local event mirrored to a file in the temporary folder:
	/// setting either side writes "set" into the file, and the side that sees it there sets its own
	/// and deletes the file.
	/// Elsewhere these are the system's named events.
	/// </summary>
	public static class CrossProcessEvent
	{
		public static EventWaitHandle Create(string name)
		{
			if (!MonoTransport.IsActive)
			{
				return new EventWaitHandle(false, EventResetMode.ManualReset, name);
			}

			var path = GetPath(name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, String.Empty);
			return Mirror(path);
		}

		public static EventWaitHandle OpenExisting(string name)
		{
			if (!MonoTransport.IsActive)
			{
				return EventWaitHandle.OpenExisting(name);
			}

			var path = GetPath(name);
			if (!File.Exists(path))
			{
				throw new WaitHandleCannotBeOpenedException(name);
			}

			return Mirror(path);
		}

		private static string GetPath(string name)
		{
			return Path.Combine(Path.GetTempPath(), "nordeno-events", name);
		}

		private static EventWaitHandle Mirror(string path)
		{
			var localEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
			var fromFile = false;
			var signaled = false;

			// The waiter never leaves the wait, so that a Set followed at once by Dispose still
			// wakes it.
			Start(() =>
			{
				try
				{
					localEvent.WaitOne();
				}
				catch (ObjectDisposedException)
				{
					return;
				}

				signaled = true;
				while (true)
				{
					try
					{
						if (fromFile)
						{
							File.Delete(path);
						}
						else
						{
							File.WriteAllText(path, "set");
						}

						return;
					}
					catch (IOException)
					{
						Thread.Sleep(10);
					}
				}
			});

			Start(() =>
			{
				try
				{
					while (!signaled && !localEvent.SafeWaitHandle.IsClosed)
					{
						Thread.Sleep(50);
						try
						{
							if (File.Exists(path) && File.ReadAllText(path) == "set")
							{
								fromFile = true;
								localEvent.Set();
								return;
							}
						}
						catch (IOException)
						{
						}
					}
				}
				catch (ObjectDisposedException)
				{
				}
			});
			return localEvent;
		}

		private static void Start(ThreadStart work)
		{
			new Thread(work) { IsBackground = true }.Start();
		}
	}
}

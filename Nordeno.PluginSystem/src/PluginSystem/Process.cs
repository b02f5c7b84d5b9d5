/*
 * Wraps a started System.Diagnostics.Process so callers can wait for it, read its exit code and
 * release it. Its constructor is internal, so instances come from within this assembly.
 */
namespace Nordeno.PluginSystem
{
	using System;


	/// <summary>
	/// A child process started by <see cref="Win32Job"/>.
	/// </summary>
	public sealed class Process : IDisposable
	{
		private readonly System.Diagnostics.Process _process;

		internal Process(System.Diagnostics.Process process)
		{
			_process = process;
		}

		public int ExitCode
		{
			get { return _process.ExitCode; }
		}

		public void WaitForExit()
		{
			_process.WaitForExit();
		}

		public void Dispose()
		{
			_process.Dispose();
		}
	}
}

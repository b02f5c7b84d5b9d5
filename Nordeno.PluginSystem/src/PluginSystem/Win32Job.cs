/*
 * Starts child processes and, on Windows, places each one in a job object that is set to kill its
 * processes once the job handle closes. The constructor creates and configures the job,
 * CreateChildProcess assigns each new process to it, and Dispose closes the handle. Under Mono no
 * job is created and _job stays zero, so children start unassigned.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Runtime.InteropServices;


	/// <summary>
	/// A Windows job object that kills its child processes when it is closed, that is when this
	/// process ends. Under Mono, where kernel32 is missing, children are plain processes.
	/// </summary>
	public sealed class Win32Job : IDisposable
	{
		private const int JobObjectExtendedLimitInformation = 9;
		private const uint JobObjectLimitKillOnJobClose = 0x2000;

		/// <summary>
		/// The field order and the pointer-sized UIntPtr fields follow the Win32 extended limit
		/// structure, so Marshal.SizeOf gives the length that SetInformationJobObject expects on
		/// either bitness; only LimitFlags is set.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct ExtendedLimitInformation
		{
			public long PerProcessUserTimeLimit, PerJobUserTimeLimit;
			public uint LimitFlags;
			public UIntPtr MinimumWorkingSetSize, MaximumWorkingSetSize;
			public uint ActiveProcessLimit;
			public UIntPtr Affinity;
			public uint PriorityClass, SchedulingClass;
			public ulong ReadOperationCount, WriteOperationCount, OtherOperationCount, ReadTransferCount, WriteTransferCount, OtherTransferCount;
			public UIntPtr ProcessMemoryLimit, JobMemoryLimit, PeakProcessMemoryUsed, PeakJobMemoryUsed;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr CreateJobObject(IntPtr attributes, string name);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool SetInformationJobObject(IntPtr job, int infoClass, ref ExtendedLimitInformation info, int length);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool AssignProcessToJobObject(IntPtr job, IntPtr process);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr handle);

		private IntPtr _job;

		public Win32Job()
		{
			if (MonoTransport.IsActive)
			{
				return;
			}

			_job = CreateJobObject(IntPtr.Zero, null);
			var info = new ExtendedLimitInformation { LimitFlags = JobObjectLimitKillOnJobClose };
			// A Win32Exception built with no arguments takes the last error preserved by
			// SetLastError.
			if (_job == IntPtr.Zero || !SetInformationJobObject(_job, JobObjectExtendedLimitInformation, ref info, Marshal.SizeOf(info)))
			{
				throw new Win32Exception();
			}
		}

		public Process CreateChildProcess(string path, string arguments)
		{
			var process = System.Diagnostics.Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false });
			// A process that cannot join the job is killed before the exception is thrown, so it
			// does not keep running outside the job.
			if (_job != IntPtr.Zero && !AssignProcessToJobObject(_job, process.Handle))
			{
				process.Kill();
				throw new Win32Exception();
			}

			return new Process(process);
		}

		public void Dispose()
		{
			if (_job != IntPtr.Zero)
			{
				CloseHandle(_job);
				// Zeroing the handle makes a second Dispose do nothing, and any children started
				// afterwards run outside any job.
				_job = IntPtr.Zero;
			}
		}
	}
}

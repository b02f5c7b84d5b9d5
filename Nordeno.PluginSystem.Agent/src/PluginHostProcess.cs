/*
 * Launches the plug-in host executable for one processor architecture as a child process on a
 * background task, then blocks Start until a named ready event is set or a minute passes. Both
 * events are named from a per-instance id, so another process can open them by that name. When the
 * child exits or launching fails, the task sets the ready event and raises Stopped. Stop and
 * Dispose set the stop event and then wait for that task.
 */
namespace Nordeno.PluginSystem.Agent {
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Threading.Tasks;
	using PluginHost;

	sealed class PluginHostProcess : IDisposable {
		public PluginHostProcess(ProcessorArchitecture processorArchitecture) {
			_hostId = Guid.NewGuid().ToString("N");
			_processorArchitecture = processorArchitecture;
		}

		public void Dispose() {
			if (_stopEvent != null) {
				if (_task != null) {
					if (!_task.IsCompleted) {
						_stopEvent.Set();
						try {
							_task.Wait();
						} catch (AggregateException exception) {
							Trace.TraceWarning(exception.GetBaseException().Message);
						}
					}
					_task.Dispose();
					_task = null;
				}
				_stopEvent.Dispose();
				_stopEvent = null;
			}
		}

		public string HostId {
			get { return _hostId; }
		}

		public void Start() {
			string hostPath = HostConfiguration.GetHostPath(_processorArchitecture);
			var hostContext = new PluginHost.HostExecutionContext {HostId = _hostId};
			var readyEvent = CrossProcessEvent.Create(HostConfiguration.GetReadyEventName(_hostId));
			_stopEvent = CrossProcessEvent.Create(HostConfiguration.GetStopEventName(_hostId));
			Trace.TraceInformation("Launching '{0}' in a separate process...", hostPath);
			_task = Task.Factory.StartNew(() => {
				// This value is reported when no exit code is obtained; an exception replaces it
				// with the HRESULT of that exception.
				var result = 1;
				try {
					using (PluginSystem.Process process = _sessionJob.Value.CreateChildProcess(hostPath, hostContext.ToString())) {
						process.WaitForExit();
						result = process.ExitCode;
					}
				} catch (Exception exception) {
					Trace.TraceError("Plug-in host failed: {0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);
					Trace.Write(exception.GetBaseException().StackTrace);
					result = Marshal.GetHRForException(exception);
					throw;
				} finally {
					// Setting readiness here keeps Start from waiting the full minute when the
					// host dies or fails to launch before signalling.
					readyEvent.Set();
					RaiseStopped(result);
				}
			});
			Trace.TraceInformation("Waiting for plug-in host readiness...");
			if (!readyEvent.WaitOne(HostReadyTimeout)) {
				throw new TimeoutException(String.Format(CultureInfo.CurrentCulture, "Plug-in host didn't respond within {0}.", HostReadyTimeout));
			}
			// This returns at once; if the task has already faulted, it rethrows that failure as
			// an AggregateException.
			_task.Wait(0);
		}

		public void Stop() {
			// The flag lets only one caller at a time signal and wait, and a concurrent call
			// returns immediately. It is reset afterwards, so a later Stop can run again.
			if (_stopEvent != null && _task != null && Interlocked.CompareExchange(ref _stopping, 1, 0) == 0) {
				try {
					Trace.TraceInformation("Waiting for plug-in termination...");
					_stopEvent.Set();
					if (!_task.Wait(HostUnloadTimeout)) {
						throw new TimeoutException(String.Format(CultureInfo.CurrentCulture, "Plug-in host didn't exit within {0}.", HostUnloadTimeout));
					}
				} finally {
					Interlocked.Decrement(ref _stopping);
				}
			}
		}

		private void RaiseStopped(int exitCode) {
			Trace.TraceInformation("Plug-in host has exited with the code {0}.", exitCode);
			Action stopped = Stopped;
			if (stopped != null) {
				stopped();
			}
		}

		public event Action Stopped;

		private static readonly TimeSpan HostReadyTimeout = TimeSpan.FromMinutes(1);
		private static readonly TimeSpan HostUnloadTimeout = TimeSpan.FromMinutes(1);
		/// <summary>
		/// This job is created once, thread-safely, on the first Start and is shared by every
		/// instance.
		/// </summary>
		private static readonly Lazy<Win32Job> _sessionJob = new Lazy<Win32Job>(true);

		readonly string _hostId;
		readonly ProcessorArchitecture _processorArchitecture;

		EventWaitHandle _stopEvent;
		Task _task;
		int _stopping;
	}
}

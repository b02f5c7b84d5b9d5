/*
 * Starts the host process from its arguments, serves the plug-in host endpoint and waits on a
 * named stop event shared with the client. It opens the service host and sets the client's ready
 * event, then blocks until the client sets the stop event or a fatal service error sets it. A
 * clean stop closes the host and returns zero; a fault aborts the host and rethrows, so the
 * process ends through an exception.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using Nordeno.PluginSystem;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// Entry point of the plug-in host process.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The host process is a .NET process which is spawned by the client
	/// during initialization.  The service class then loads operations and
	/// begins execution within this new process.  Upon completion, the process
	/// exits.
	/// </para>
	/// </remarks>
	public static class Program
	{
		/// <summary>
		/// Called to start the hosting process.
		/// </summary>
		/// <returns>
		/// Returns zero to indicate clean exit, or non-zero to indicate an error.
		/// </returns>
		public static int Main(string[] args)
		{
			HostExecutionContext context = HostExecutionContext.FromArguments(args);

			// Unobserved task exceptions and unhandled domain exceptions are only traced here, not
			// handled.
			EventHandler<UnobservedTaskExceptionEventArgs> unobservedTaskException = delegate(object sender, UnobservedTaskExceptionEventArgs e)
			{
				Trace.TraceError("Unobserved {0}: {1}", e.Exception.GetBaseException().GetType().Name, e.Exception.GetBaseException().Message);
			};
			UnhandledExceptionEventHandler unhandledException = delegate(object sender, UnhandledExceptionEventArgs e)
			{
				var exception = e.ExceptionObject as Exception;
				if (exception != null)
				{
					Trace.TraceError("Unhandled {0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);
				}
			};

			try
			{
				TaskScheduler.UnobservedTaskException += unobservedTaskException;
				AppDomain.CurrentDomain.UnhandledException += unhandledException;

				// Install the culture resolver
				var cultureResolver = new UICultureAwareServiceOperation(new CultureInfo(context.CultureName));

				// Written by the Faulted handler on a service thread and read after the stop event
				// wakes this thread.
				Exception serviceException = null;
				using (var service = new PluginHostService(context))
				{
					// Create an endpoint that is UI Culture aware
					ServiceHost serviceHost = new ServiceHost(service);
					ServiceEndpoint endpoint = ServiceConfiguration.CreateEndpoint(context.HostId);
					endpoint.Behaviors.Add(cultureResolver);
					serviceHost.AddServiceEndpoint(endpoint);

					// Open the service
					Trace.TraceInformation("Opening host at {0}...", endpoint.Address);
					// Both events are opened, not created, so the client must create them before
					// starting this process, or OpenExisting throws.
					using (EventWaitHandle stopEvent = CrossProcessEvent.OpenExisting(HostConfiguration.GetStopEventName(context.HostId)))
					{
						Action<Exception> faulted = delegate(Exception e)
						{
							// Recorded before Set so that the value is in place when the waiting
							// thread resumes.
							serviceException = e;
							stopEvent.Set();
						};
						service.Faulted += faulted;
						try
						{
							// Opened before the ready event is set, so the client only connects to
							// an endpoint that is already listening.
							serviceHost.Open();
							Trace.TraceInformation("Ready to host.");

							// Signal that the host is ready
							using (EventWaitHandle readyEvent = CrossProcessEvent.OpenExisting(HostConfiguration.GetReadyEventName(context.HostId)))
							{
								readyEvent.Set();
							}

							// Wait for the client to signal us
							stopEvent.WaitOne();
						}
						finally
						{
							// Detached before the stop event is disposed, so a late fault can't
							// set a disposed event.
							service.Faulted -= faulted;
						}
					}

					// Close down the service
					if (serviceException == null)
					{
						Trace.TraceInformation("Closing host...");
						ServiceChannel.Close(serviceHost);
						Trace.TraceInformation("Closed host.");
					}
					else
					{
						Trace.TraceInformation("Aborting host...");
						// Abort drops open channels at once instead of waiting for a graceful
						// close.
						serviceHost.Abort();
						Trace.TraceInformation("Aborted host.");
						// Wrapped and thrown so that the catch below traces it and Main ends with
						// an exception instead of returning zero.
						throw new AggregateException(serviceException);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}: {1}", ex.GetBaseException().GetType().Name, ex.GetBaseException().Message);
				throw;
			}
			finally
			{
				TaskScheduler.UnobservedTaskException -= unobservedTaskException;
				AppDomain.CurrentDomain.UnhandledException -= unhandledException;
			}

			return 0; // OK
		}
	}
}

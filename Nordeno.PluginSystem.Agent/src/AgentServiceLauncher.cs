/*
 * Owns the AgentService instance and the ServiceHost that exposes it on an endpoint built from the
 * current session id, giving each login session its own agent. Start creates the service and then
 * opens the host, logging any failure and rethrowing it. Stop closes the host before disposing the
 * service and can be called repeatedly. A Stop request from a client is forwarded as this object's
 * Stopped event.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Security.Principal;

namespace Nordeno.PluginSystem.Agent
{
	/// <summary>
	/// Exposes a <see cref="WCF"/> service. 
	/// </summary>
	public sealed class AgentServiceLauncher : IDisposable
	{
		private AgentService _service;
		private ServiceHost _serviceHost;

		private event EventHandler _stopped;

		public AgentServiceLauncher()
		{
		}

		public void Dispose()
		{
			Stop();
		}

		public void Start()
		{
			try
			{
				StartService();
			}
			catch (Exception exception)
			{
				Trace.TraceError("Cannot start service: {0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);

				// Rethrown so the caller sees the original exception, for example
				// AddressAlreadyInUseException from Open.
				throw;
			}

			// If this step fails, _service stays set; Dispose then disposes it through Stop.
			try
			{
				StartHost();
			}
			catch (Exception exception)
			{
				Trace.TraceError("Cannot start host: {0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);

				throw;
			}

			Trace.TraceInformation("Ready to serve.");
		}

		public void Stop()
		{
			// The host closes first so that no new calls reach a disposed service.
			StopHost();
			StopService();
		}

		private void StartService()
		{
			Trace.TraceInformation("Starting agent for {0}{1}...", WindowsIdentity.GetCurrent().Name, Environment.UserInteractive ? " (interactive)" : "");
			Trace.TraceInformation("Command line: {0}", Environment.CommandLine);

			_service = new AgentService();

			_service.Stopped += RaiseStopped;
		}

		private void StopService()
		{
			if (_service != null)
			{
				Trace.TraceInformation("Stopping service...");

				// Unsubscribed before Dispose so a disposed service cannot raise this launcher's
				// event.
				_service.Stopped -= RaiseStopped;

				try
				{
					_service.Dispose();
				}
				catch (Exception exception)
				{
					Trace.TraceWarning("{0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);
				}
				finally
				{
					// Cleared in finally so a repeated Stop is a no-op even if Dispose threw.
					_service = null;
				}

				Trace.TraceInformation("Stopped service.");
			}
		}

		private void StartHost()
		{
			// The endpoint depends on the session id, so a second agent in the same session
			// collides at Open while other sessions do not.
			var serviceEndpoint = ServiceConfiguration.CreateEndpoint(System.Diagnostics.Process.GetCurrentProcess().SessionId);

			Trace.TraceInformation("Opening host at {0}...", serviceEndpoint.Address);

			_serviceHost = new ServiceHost(_service);
			_serviceHost.AddServiceEndpoint(serviceEndpoint);
			_serviceHost.Open();
		}

		private void StopHost()
		{
			if (_serviceHost != null)
			{
				Trace.TraceInformation("Closing host...");

				try
				{
					ServiceChannel.Close(_serviceHost);
				}
				catch (Exception exception)
				{
					Trace.TraceWarning("{0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);
				}
				finally
				{
					_serviceHost = null;
				}

				Trace.TraceInformation("Closed host.");
			}
		}

		public event EventHandler Stopped
		{
			add { _stopped += value; }
			remove { _stopped -= value; }
		}

		private void RaiseStopped()
		{
			var copy = _stopped;

			if (copy != null)
				copy(this, EventArgs.Empty);
		}
	}
}

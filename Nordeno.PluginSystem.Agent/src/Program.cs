/*
 * Hosts the agent service for the lifetime of a Windows Forms message loop and exits quietly when
 * another agent already holds the endpoint.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Principal;

namespace Nordeno.PluginSystem.Agent
{
	/// <summary>
	/// Exposes a <see cref="WCF"/> service. 
	/// </summary>
	internal class Program
	{
		[STAThread]
		static void Main() 
		{
			// Host the service.
			using (var launcher = new AgentServiceLauncher())
			{
				try
				{
					launcher.Start();
					launcher.Stopped += delegate { Application.Exit(); };

					// Blocks until the message loop is exited, so Stop runs only afterwards.
					Application.Run();

					launcher.Stop();
				}
				catch (AddressAlreadyInUseException)
				{
					Trace.WriteLine("Exiting because other agent is already running...");
				}
			}
		}
	}
}

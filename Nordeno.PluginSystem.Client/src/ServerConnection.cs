/*
 * Opens a duplex channel to the plug-in system server in the constructor, runs caller-supplied
 * requests on it, and closes it on Dispose. It acts as its own callback instance, and the server's
 * plug-in notifications are accepted but ignored.
 */
namespace Nordeno.PluginSystem.Client
{
	using System;
	using System.ServiceModel;
	using Nordeno.PluginSystem.Server;
	using Nordeno.PluginSystem.Server.Contracts;
	using ServiceConfiguration = Nordeno.PluginSystem.Server.ServiceConfiguration;


	/// <summary>
	/// A connection to the plug-in system server.
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	public sealed class ServerConnection : IServiceCallback, IDisposable
	{
		private readonly ServiceClient _client;

		public ServerConnection()
		{
			_client = new ServiceClient(new InstanceContext(this), ServiceConfiguration.CreateBinding(), ServiceConfiguration.CreateEndpointAddress());
		}

		public void DoRequest(Action<IService> request)
		{
			// Runs the request synchronously on the caller's thread with the open channel; any
			// exception reaches the caller.
			request(_client.Channel);
		}

		public void Dispose()
		{
			ServiceChannel.Close(_client);
		}

		void IServiceCallback.PluginAdded(PluginAddedCallbackDto dto)
		{
		}

		void IServiceCallback.PluginPropertyChanged(PluginPropertiesChangedCallbackDto dto)
		{
		}

		void IServiceCallback.PluginRemoved(PluginRemovedCallbackDto dto)
		{
		}
	}
}

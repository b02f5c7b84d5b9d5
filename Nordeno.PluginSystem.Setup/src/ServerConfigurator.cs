namespace Nordeno.PluginSystem.Setup
{
	using System;
	using System.IO;
	using Nordeno.PluginSystem.Client;
	using Nordeno.PluginSystem.Server.Contracts;


	/// <summary>
	/// Registers plug-ins with the server and removes them.
	/// </summary>
	public sealed class ServerConfigurator : IDisposable
	{
		private readonly ServerConnection _server = new ServerConnection();

		/// <summary>
		/// Adds or updates the plug-in of a definition file.
		/// </summary>
		/// <returns>The plug-in identifier.</returns>
		public Guid AddPlugin(string pluginDefinitionPath)
		{
			var pluginId = Guid.Empty;
			_server.DoRequest(service => pluginId = service.AddPlugin(new AddPluginRequest { PluginDefinitionPath = Path.GetFullPath(pluginDefinitionPath) }).PluginId);
			return pluginId;
		}

		public void RemovePlugin(Guid pluginId)
		{
			_server.DoRequest(service => service.RemovePlugin(new RemovePluginRequest { PluginId = pluginId }));
		}

		public void Dispose()
		{
			_server.Dispose();
		}
	}
}

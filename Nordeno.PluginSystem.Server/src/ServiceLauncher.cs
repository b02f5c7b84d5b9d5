/*
 * Start builds one ServerService and loads it with the definitions already in storage, which sends
 * no notifications. It then registers each pending definition file through AddPlugin, logging a
 * failure instead of stopping, so one bad file does not block startup. Finally it opens a host on
 * the shared endpoint. Dispose closes the host and clears it, so a second Dispose does nothing.
 */
using System;
using System.ServiceModel;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Loads the stored and the pending plug-ins into the server service and serves it on the
    /// server endpoint until disposed.
    /// </summary>
    public sealed class ServiceLauncher : IDisposable
    {
        private readonly ServerConfiguration _configuration;
        private ServiceHost _serviceHost;

        public ServiceLauncher(ServerConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Start()
        {
            var service = new ServerService(_configuration);

            foreach (var definition in _configuration.Storage.GetPlugins())
            {
                service.LoadPlugin(definition);
            }

            // A failing card is logged with its Id and path, and the loop goes on.
            foreach (var card in _configuration.GetPluginsPendingRegistration())
            {
                try
                {
                    service.AddPlugin(card.PluginDefinitionPath);
                }
                catch (Exception e)
                {
                    _configuration.LogError("Cannot register plug-in {0} from \"{1}\": {2}", card.PluginId, card.PluginDefinitionPath, e.GetBaseException().Message);
                }
            }

            var endpoint = ServiceConfiguration.CreateEndpoint();
            _configuration.LogInformation("Opening host at {0}...", endpoint.Address);
            // Hosting a ready-made instance matches the single-instance behavior of ServerService.
            _serviceHost = new ServiceHost(service);
            _serviceHost.AddServiceEndpoint(endpoint);
            _serviceHost.Open();
        }

        public void Dispose()
        {
            if (_serviceHost != null)
            {
                ServiceChannel.Close(_serviceHost);
                _serviceHost = null;
            }
        }
    }
}

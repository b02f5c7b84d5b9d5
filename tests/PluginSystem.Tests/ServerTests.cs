/*
 * Starts the service in-process with ServiceLauncher over a TestServerConfiguration and talks to
 * it through a duplex WCF client whose Subscriber queues every callback. The tests cover adding,
 * listing, updating and removing plug-ins with their callbacks, errors returned as service faults,
 * and importing pending registrations at start so they persist across a restart. Parallel runs are
 * disabled for the whole assembly because each test sets a process-wide environment variable and
 * opens server ports, and the port counter is a static field.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Nordeno.PluginSystem.Server;
using Nordeno.PluginSystem.Server.Contracts;
using Xunit;
using ServiceChannel = Nordeno.PluginSystem.ServiceChannel;
using ServiceConfiguration = Nordeno.PluginSystem.Server.ServiceConfiguration;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginSystem.Tests
{
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// With no synchronization context, callbacks run on their own threads, and Multiple
        /// concurrency lets a callback arrive while the client's own call, such as AddPlugin, is
        /// still waiting for its reply.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class Subscriber : IServiceCallback
        {
            /// <summary>
            /// The blocking collection queues callbacks from any thread in arrival order, so the
            /// tests must take them in the order the server sends them.
            /// </summary>
            public readonly BlockingCollection<object> Heard = new BlockingCollection<object>();
            public void PluginAdded(PluginAddedCallbackDto dto) { Heard.Add(dto); }
            public void PluginPropertyChanged(PluginPropertiesChangedCallbackDto dto) { Heard.Add(dto); }
            public void PluginRemoved(PluginRemovedCallbackDto dto) { Heard.Add(dto); }

            /// <summary>
            /// Waits up to ten seconds for the next callback and fails if none arrives or if it is
            /// not of type T.
            /// </summary>
            public T Next<T>()
            {
                object heard;
                Assert.True(Heard.TryTake(out heard, TimeSpan.FromSeconds(10)), "no callback");
                return Assert.IsType<T>(heard);
            }
        }

        private readonly string _directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _storageDirectory;

        /// <summary>
        /// Incremented once per test instance, giving ports ten apart: the first test uses 18010,
        /// the second 18020.
        /// </summary>
        private static int _tests;

        public ServerTests()
        {
            // Each test on ports of its own: under Mono a service host closes slowly after another
            // on its port.
            Environment.SetEnvironmentVariable("NORDENO_PLUGINSYSTEM_PORT", (18000 + 10 * ++_tests).ToString());
            _storageDirectory = Path.Combine(_directory, "storage");
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Subscribe registers the callback instance, and it has to happen before any action whose
        /// callback the test waits for.
        /// </summary>
        private static ServiceClient Connect(Subscriber subscriber)
        {
            var client = new ServiceClient(new InstanceContext(subscriber), ServiceConfiguration.CreateBinding(), ServiceConfiguration.CreateEndpointAddress());
            client.Channel.Subscribe();
            return client;
        }

        [Fact]
        public void AddedPluginsAreListedStoredUpdatedAndRemovedWithCallbacks()
        {
            var id = Guid.NewGuid();
            var subscriber = new Subscriber();
            // The usings dispose the launcher before the configuration, so the storage closes only
            // after the server has stopped.
            using (var configuration = new TestServerConfiguration(_storageDirectory))
            using (var launcher = new ServiceLauncher(configuration))
            {
                launcher.Start();
                var client = Connect(subscriber);

                var path = PluginDefinitionTests.WriteDefinition(_directory, id, "Sample", "Sample.dll");
                Assert.Equal(id, client.Channel.AddPlugin(new AddPluginRequest { PluginDefinitionPath = path }).PluginId);
                Assert.Equal(id, subscriber.Next<PluginAddedCallbackDto>().PluginId);
                var listed = client.Channel.GetPlugins(new GetPluginsRequest()).Plugins.Single().Properties;
                // The definition names a bare "Sample.dll", and the listing holds it joined to the
                // definition file's folder.
                Assert.Equal(Path.Combine(_directory, "Sample.dll"), listed["EntryModule"]);

                // Adding the same id again with a new name counts as an update and raises a
                // property-changed callback instead of an added one.
                File.WriteAllText(path, File.ReadAllText(path).Replace(">Sample<", ">Renamed<"));
                client.Channel.AddPlugin(new AddPluginRequest { PluginDefinitionPath = path });
                var changed = subscriber.Next<PluginPropertiesChangedCallbackDto>();
                Assert.Equal("Renamed", changed.Properties["Name"]);
                Assert.Equal("Renamed", client.Channel.GetPlugins(new GetPluginsRequest { PluginIds = new[] { id } }).Plugins.Single().Properties["Name"]);

                client.Channel.RemovePlugin(new RemovePluginRequest { PluginId = id });
                Assert.Equal(id, subscriber.Next<PluginRemovedCallbackDto>().PluginId);
                Assert.Empty(client.Channel.GetPlugins(new GetPluginsRequest()).Plugins);
                ServiceChannel.Close(client);
            }

            // Once the only plug-in is removed, the storage folder holds no files.
            Assert.Empty(Directory.GetFiles(_storageDirectory));
        }

        [Fact]
        public void AnInvalidDefinitionOrAnUnknownIdReachTheClientAsServiceFaults()
        {
            using (var configuration = new TestServerConfiguration(_storageDirectory))
            using (var launcher = new ServiceLauncher(configuration))
            {
                launcher.Start();
                var client = Connect(new Subscriber());
                var path = Path.Combine(_directory, "broken.xml");
                // This definition has no properties, so adding it fails with a message that names
                // Id.
                File.WriteAllText(path, "<Plugin />");

                var fault = Assert.Throws<FaultException<ServiceFault>>(() => client.Channel.AddPlugin(new AddPluginRequest { PluginDefinitionPath = path }));
                Assert.Contains("Id", fault.Message);
                // Removing an id that was never added also comes back to the client as a fault.
                Assert.Throws<FaultException<ServiceFault>>(() => client.Channel.RemovePlugin(new RemovePluginRequest { PluginId = Guid.NewGuid() }));
                ServiceChannel.Close(client);
            }
        }

        [Fact]
        public void APendingRegistrationIsImportedAtStartAndKeptAcrossARestart()
        {
            var id = Guid.NewGuid();
            using (var configuration = new TestServerConfiguration(_storageDirectory))
            using (var launcher = new ServiceLauncher(configuration))
            {
                // The pending card is added before Start, which imports it; this first run opens
                // no client.
                configuration.Pending.Add(new PluginRegistrationCard { PluginId = id, PluginDefinitionPath = PluginDefinitionTests.WriteDefinition(_directory, id, "Pending", "/opt/pending.dll") });
                launcher.Start();
            }

            // A new configuration over the same storage has no pending cards, so the plug-in
            // listed here must come from what the first run stored.
            using (var configuration = new TestServerConfiguration(_storageDirectory))
            using (var launcher = new ServiceLauncher(configuration))
            {
                launcher.Start();
                var client = Connect(new Subscriber());
                Assert.Equal("Pending", client.Channel.GetPlugins(new GetPluginsRequest()).Plugins.Single().Properties["Name"]);
                ServiceChannel.Close(client);
            }
        }
    }
}

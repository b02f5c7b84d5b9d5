/*
 * Keeps plug-in definitions in memory, keyed by Id, writes changes through to the configured
 * storage, and pushes each change to the callback channels of subscribed clients. Because the
 * behavior is a single instance with multiple concurrency, every client call shares this one
 * object's two concurrent dictionaries on several threads. LoadPlugin only fills memory and suits
 * startup. AddPlugin validates, then writes to storage, then to memory, then notifies. The
 * contract methods run through Serve, so a client sees every failure as a fault carrying the
 * innermost exception's message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Nordeno.PluginSystem.Server.Contracts;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Keeps the registered plug-in definitions, in memory and in the configured storage, and
    /// tells the subscribed clients of every change.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public sealed class ServerService : IService
    {
        private readonly ServerConfiguration _configuration;
        /// <summary>
        /// Calls can run on several threads at once, so a concurrent dictionary is used.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, PluginDefinition> _plugins = new ConcurrentDictionary<Guid, PluginDefinition>();
        /// <summary>
        /// Used as a concurrent set: only the keys matter, and the stored bool is never read.
        /// </summary>
        private readonly ConcurrentDictionary<IServiceCallback, bool> _subscribers = new ConcurrentDictionary<IServiceCallback, bool>(new ReferenceComparer<IServiceCallback>());

        public ServerService(ServerConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Takes in a definition already kept in the storage.
        /// </summary>
        public void LoadPlugin(PluginDefinition pluginDefinition)
        {
            // An entry with the same Id is replaced without a storage write or a notification.
            _plugins[pluginDefinition.Id] = pluginDefinition;
        }

        /// <summary>
        /// Loads and validates a definition file and adds or updates its plug-in. A relative entry
        /// module is taken from the definition file's directory.
        /// </summary>
        public Guid AddPlugin(string pluginDefinitionPath)
        {
            // Validation comes before any write, so a bad definition or processor throws and
            // leaves storage and memory as they were.
            var definition = PluginDefinition.LoadFromFile(pluginDefinitionPath);
            definition.Validate();
            foreach (var processor in definition.Processors)
            {
                processor.Validate();
            }

            if (!Path.IsPathRooted(definition.EntryModule))
            {
                // For example, a definition file C:\p\def.xml with entry module bin\x.dll gives
                // C:\p\bin\x.dll.
                definition.Properties["EntryModule"] = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(pluginDefinitionPath)), definition.EntryModule);
            }

            // Storage is written first, so if this throws, memory and subscribers see no change.
            _configuration.Storage.AddOrUpdatePlugin(definition);

            PluginDefinition previous = null;
            // The update lambda records the definition it replaces, and a non-null previous marks
            // an update rather than an add.
            _plugins.AddOrUpdate(definition.Id, definition, (id, existing) => { previous = existing; return definition; });
            _configuration.LogInformation("Plug-in {0} ({1}) {2}.", definition.Name, definition.Id, previous == null ? "added" : "updated");

            if (previous == null)
            {
                Notify(callback => callback.PluginAdded(new PluginAddedCallbackDto { PluginId = definition.Id }));
            }
            else
            {
                // For previous properties {A, B} and new properties {B, C}, this removes A and
                // then sets B and C.
                var changes = new PropertyCollectionUpdater(previous.Properties);
                foreach (var name in previous.Properties.Keys.Where(name => !definition.Properties.ContainsKey(name)))
                {
                    changes.Remove(name);
                }
                foreach (var property in definition.Properties)
                {
                    changes[property.Key] = property.Value;
                }
                Notify(callback => callback.PluginPropertyChanged(new PluginPropertiesChangedCallbackDto { PluginId = definition.Id, Properties = changes }));
            }

            return definition.Id;
        }

        /// <summary>
        /// Calls each subscriber in turn on the caller's thread. A subscriber whose callback throws
        /// is dropped and logged, and the rest are still called. Keys is a snapshot, so removing
        /// inside the loop is allowed.
        /// </summary>
        private void Notify(Action<IServiceCallback> notification)
        {
            foreach (var subscriber in _subscribers.Keys)
            {
                try
                {
                    notification(subscriber);
                }
                catch (Exception e)
                {
                    bool subscribed;
                    _subscribers.TryRemove(subscriber, out subscribed);
                    _configuration.LogWarning("Subscriber dropped: {0}", e.GetBaseException().Message);
                }
            }
        }

        /// <summary>
        /// FaultExceptions pass through unchanged. Any other exception becomes
        /// FaultException&lt;ServiceFault&gt; with its innermost message, for example the
        /// KeyNotFoundException text from RemovePlugin.
        /// </summary>
        private static T Serve<T>(Func<T> request)
        {
            try
            {
                return request();
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new FaultException<ServiceFault>(new ServiceFault(), e.GetBaseException().Message);
            }
        }

        AddPluginResponse IService.AddPlugin(AddPluginRequest request)
        {
            return Serve(() => new AddPluginResponse { PluginId = AddPlugin(request.PluginDefinitionPath) });
        }

        RemovePluginResponse IService.RemovePlugin(RemovePluginRequest request)
        {
            return Serve(() =>
            {
                PluginDefinition definition;
                // An unknown Id throws here, before storage or subscribers are touched.
                if (!_plugins.TryRemove(request.PluginId, out definition))
                {
                    throw new KeyNotFoundException(String.Format("Plug-in {0} is not registered.", request.PluginId));
                }

                _configuration.Storage.RemovePlugin(definition);
                _configuration.LogInformation("Plug-in {0} ({1}) removed.", definition.Name, definition.Id);
                Notify(callback => callback.PluginRemoved(new PluginRemovedCallbackDto { PluginId = definition.Id }));
                return new RemovePluginResponse();
            });
        }

        GetPluginsResponse IService.GetPlugins(GetPluginsRequest request)
        {
            // A null or empty PluginIds list returns every plug-in. Otherwise only the listed Ids
            // are returned, and Ids that are not registered are ignored.
            return Serve(() => new GetPluginsResponse
            {
                Plugins = _plugins.Values
                    .Where(p => request.PluginIds == null || request.PluginIds.Count == 0 || request.PluginIds.Contains(p.Id))
                    .Select(p => new GetPluginsResponse.Plugin { Properties = p.Properties })
                    .ToList()
            });
        }

        void IService.Subscribe()
        {
            // The handlers take the channel out of the set once it faults or closes, so Notify
            // stops calling it.
            var callback = OperationContext.Current.GetCallbackChannel<IServiceCallback>();
            EventHandler unsubscribe = delegate
            {
                bool subscribed;
                _subscribers.TryRemove(callback, out subscribed);
            };
            ((ICommunicationObject)callback).Faulted += unsubscribe;
            ((ICommunicationObject)callback).Closed += unsubscribe;
            // Subscribing twice on one channel keeps a single entry.
            _subscribers[callback] = true;
        }

        void IService.Unsubscribe()
        {
            bool subscribed;
            // Removing a channel that is not subscribed does nothing.
            _subscribers.TryRemove(OperationContext.Current.GetCallbackChannel<IServiceCallback>(), out subscribed);
        }
    }
}

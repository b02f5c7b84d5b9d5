using System.Collections.Generic;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Provides no storage (null-object).
    /// </summary>
    public sealed class StorageNull : IStorage
    {
        /// <summary>
        /// Adds a plug-in to the registry.
        /// </summary>
        /// <param name="pluginDefinition">
        /// The plug-in definition.
        /// </param>
        public void AddOrUpdatePlugin(PluginDefinition pluginDefinition)
        {
        }

        /// <summary>
        /// Removes a plug-in from the registry.
        /// </summary>
        /// <param name="pluginDefinition">
        /// The plug-in definition.
        /// </param>
        public void RemovePlugin(PluginDefinition pluginDefinition)
        {
        }

        /// <summary>
        /// Gets the plug-ins stored in the storage.
        /// </summary>
        public IEnumerable<PluginDefinition> GetPlugins()
        {
            yield break;
        }

        public override string ToString()
        {
            return "<null>";
        }
    }
}

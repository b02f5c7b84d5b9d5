using System.Collections.Generic;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Provides storage.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Adds a plug-in to the registry.
        /// </summary>
        /// <param name="pluginDefinition">
        /// The plug-in definition.
        /// </param>
        void AddOrUpdatePlugin(PluginDefinition pluginDefinition);

        /// <summary>
        /// Removes a plug-in from the registry.
        /// </summary>
        /// <param name="pluginDefinition">
        /// The plug-in definition.
        /// </param>
        void RemovePlugin(PluginDefinition pluginDefinition);

        /// <summary>
        /// Gets the plug-ins stored in the storage.
        /// </summary>
        IEnumerable<PluginDefinition> GetPlugins();
    }
}

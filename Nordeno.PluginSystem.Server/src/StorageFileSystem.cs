using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Provides storage in a directory on the file system.
    /// </summary>
    public sealed class StorageFileSystem : IStorage, IDisposable
    {
        private readonly string _storageDirectory;
        
        private readonly SerialTaskExecutor _commandQueue = new SerialTaskExecutor();

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageFileSystem"/> class.
        /// </summary>
        /// <param name="storageDirectory">
        /// A path to the directory where storage should take place.
        /// </param>
        public StorageFileSystem(string storageDirectory)
        {
            if (String.IsNullOrEmpty(storageDirectory)) throw new ArgumentNullException("storageDirectory");

            _storageDirectory = storageDirectory;

            _commandQueue.Failed += delegate(Exception e) { Trace.TraceError("Storage operation failed: {0}: {1}", e.GetBaseException().GetType().Name, e.GetBaseException().Message); };
        }

        /// <summary>
        /// Releases management resources used by the <see cref="StorageFileSystem"/> object.
        /// </summary>
        public void Dispose()
        {
            _commandQueue.Dispose();
        }
        
        private string GetPluginDefinitionPath(PluginDefinition pluginDefinition)
        {
            return Path.Combine(_storageDirectory, String.Format(CultureInfo.InvariantCulture, "plugin_{0}.xml", pluginDefinition.Id.ToString("N", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Gets the path to the directory where the backing storage is located.
        /// </summary>
        public string StorageDirectory
        {
            get { return _storageDirectory; }
        }

        public override string ToString()
        {
            return StorageDirectory;
        }

        /// <summary>
        /// Purges the storage, removing any plugins found at the
        /// storage location.
        /// </summary>
        public void Purge()
        {
            _commandQueue.ScheduleAction(() =>
            {
                if (Directory.Exists(_storageDirectory))
                {
                    Directory.Delete(_storageDirectory, true);
                }
            });
        }

        /// <summary>
        /// Adds a plug-in to the registry.
        /// </summary>
        /// <param name="pluginDefinition">
        /// The plug-in definition.
        /// </param>
        public void AddOrUpdatePlugin(PluginDefinition pluginDefinition)
        {
            string path = GetPluginDefinitionPath(pluginDefinition);

            _commandQueue.ScheduleAction(() =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                pluginDefinition.SaveToFile(GetPluginDefinitionPath(pluginDefinition));
            });
        }

        /// <summary>
        /// Removes a plug-in from the registry.
        /// </summary>
        /// <param name="pluginDefinition">
        /// The plug-in definition.
        /// </param>
        public void RemovePlugin(PluginDefinition pluginDefinition)
        {
            _commandQueue.ScheduleAction(() => File.Delete(GetPluginDefinitionPath(pluginDefinition)));
        }

        /// <summary>
        /// Gets the plug-ins stored in the storage.
        /// </summary>
        public IEnumerable<PluginDefinition> GetPlugins()
        {
            if (Directory.Exists(_storageDirectory))
            {
                foreach (var path in Directory.EnumerateFiles(_storageDirectory, "plugin_*.xml"))
                {
                    yield return PluginDefinition.LoadFromFile(path);
                }
            }
        }
    }
}

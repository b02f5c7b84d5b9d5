using System.Collections.Generic;
using Nordeno.PluginSystem.Server;

namespace PluginSystem.Tests
{
    /// <summary>
    /// A server configuration on a folder of the test's, with the pending registrations it is given.
    /// </summary>
    internal sealed class TestServerConfiguration : ServerConfiguration, System.IDisposable
    {
        private readonly StorageFileSystem _storage;
        public readonly List<PluginRegistrationCard> Pending = new List<PluginRegistrationCard>();

        public TestServerConfiguration(string storageDirectory)
        {
            _storage = new StorageFileSystem(storageDirectory);
        }

        public override IEnumerable<PluginRegistrationCard> GetPluginsPendingRegistration() { return Pending; }
        public override string InstallationDirectory { get { return "."; } }
        public override IStorage Storage { get { return _storage; } }
        public void Dispose() { _storage.Dispose(); }
    }
}

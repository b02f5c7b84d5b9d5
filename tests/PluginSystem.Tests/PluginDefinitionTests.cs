/*
 * Tests that plug-in definitions load from their XML files, validate, save and reload, that
 * validation rejects incomplete definitions, and that file-system storage keeps definitions across
 * instances. xUnit builds a new instance of the class for every test, so each test gets its own
 * temporary directory, created in the constructor and deleted in Dispose. WriteDefinition is
 * internal and static so that the server and utility tests can reuse it to produce a definition
 * file with one processor.
 */
using System;
using System.IO;
using System.Linq;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Server;
using Xunit;

namespace PluginSystem.Tests
{
    public class PluginDefinitionTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets a
        /// distinct folder name.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public PluginDefinitionTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            // Deletion is recursive because tests leave definition files and a storage subfolder
            // behind.
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Writes "&lt;name&gt;.xml" into the directory, so a second call with the same name
        /// overwrites the first file. The id, name and entry module are inserted without escaping,
        /// so they must be valid XML text. The single processor gets a fresh random Id and Category
        /// on every call.
        /// </summary>
        internal static string WriteDefinition(string directory, Guid id, string name, string entryModule)
        {
            var path = Path.Combine(directory, name + ".xml");
            // Each Value carries an i:type attribute that tags it as a guid, a string or a nested
            // PropertyCollection.
            File.WriteAllText(path, $@"<Plugin xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:x=""http://www.w3.org/2001/XMLSchema"" xmlns:s=""http://schemas.microsoft.com/2003/10/Serialization/"">
  <Property><Name>Id</Name><Value i:type=""s:guid"">{id}</Value></Property>
  <Property><Name>Name</Name><Value i:type=""x:string"">{name}</Value></Property>
  <Property><Name>Provider</Name><Value i:type=""x:string"">tests</Value></Property>
  <Property><Name>EntryModule</Name><Value i:type=""x:string"">{entryModule}</Value></Property>
  <Property><Name>Processors</Name><Value i:type=""PropertyCollection"">
    <Property><Name>First</Name><Value i:type=""PropertyCollection"">
      <Property><Name>Id</Name><Value i:type=""s:guid"">{Guid.NewGuid()}</Value></Property>
      <Property><Name>Name</Name><Value i:type=""x:string"">First processor</Value></Property>
      <Property><Name>Category</Name><Value i:type=""s:guid"">{Guid.NewGuid()}</Value></Property>
    </Value></Property>
  </Value></Property>
</Plugin>");
            return path;
        }

        [Fact]
        public void LoadsValidatesAndSavesADefinitionFile()
        {
            var id = Guid.NewGuid();
            // Validate throws on an invalid definition (see the next test), so a passing call
            // shows the written file is complete.
            var definition = PluginDefinition.LoadFromFile(WriteDefinition(_directory, id, "Sample", "Sample.dll"));
            definition.Validate();
            Assert.Equal(id, definition.Id);
            Assert.Equal("Sample.dll", definition.EntryModule);
            // The file has no Use32BitHost property, so this checks that an absent flag reads as
            // false.
            Assert.False(definition.Use32BitHost);
            var processor = definition.Processors.Single();
            processor.Validate();
            Assert.Equal("First processor", processor.Name);

            // The processor id is random for every WriteDefinition call, so matching it after the
            // reload shows that nested collections survive SaveToFile.
            var copy = Path.Combine(_directory, "copy.xml");
            definition.SaveToFile(copy);
            var reloaded = PluginDefinition.LoadFromFile(copy);
            Assert.Equal(id, reloaded.Id);
            Assert.Equal(processor.Id, reloaded.Processors.Single().Id);
        }

        [Fact]
        public void ValidateRejectsADefinitionWithoutProcessors()
        {
            // Processors is present but holds an empty nested collection.
            var properties = new PropertyCollection { { "Id", Guid.NewGuid() }, { "Name", "n" }, { "Provider", "p" }, { "EntryModule", "e.dll" }, { "Processors", new PropertyCollection() } };
            // Assert.Throws needs the exact type, so Validate must throw a plain Exception, not a
            // subclass.
            var error = Assert.Throws<Exception>(() => new PluginDefinition(properties).Validate());
            Assert.Equal("No processors defined.", error.Message);
            // Processors is still empty, yet the name message appears, so the name check runs
            // before the processor check and rejects a whitespace-only name.
            properties["Name"] = " ";
            Assert.Equal("Invalid plug-in name.", Assert.Throws<Exception>(() => new PluginDefinition(properties).Validate()).Message);
        }

        [Fact]
        public void StorageKeepsDefinitionsAcrossInstancesAndDropsRemovedOnes()
        {
            var storageDirectory = Path.Combine(_directory, "storage");
            var first = PluginDefinition.LoadFromFile(WriteDefinition(_directory, Guid.NewGuid(), "First", "a.dll"));
            var second = PluginDefinition.LoadFromFile(WriteDefinition(_directory, Guid.NewGuid(), "Second", "b.dll"));
            // Each storage instance is disposed before the next one opens, so only what it wrote
            // to the directory carries over.
            using (var storage = new StorageFileSystem(storageDirectory))
            {
                storage.AddOrUpdatePlugin(first);
                storage.AddOrUpdatePlugin(second);
            }

            using (var storage = new StorageFileSystem(storageDirectory))
            {
                // The names are sorted because the order of GetPlugins is not relied on.
                Assert.Equal(new[] { "First", "Second" }, storage.GetPlugins().Select(p => p.Name).OrderBy(n => n));
                storage.RemovePlugin(first);
            }

            using (var storage = new StorageFileSystem(storageDirectory))
            {
                // Single also asserts that exactly one definition is left after the removal.
                Assert.Equal("Second", storage.GetPlugins().Single().Name);
            }
        }
    }
}

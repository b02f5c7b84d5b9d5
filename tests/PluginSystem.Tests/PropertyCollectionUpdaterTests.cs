/*
 * Tests PropertyCollectionUpdater, which records sets and removals over a source collection
 * without changing it, lists the changed keys and applies them to another collection, returning
 * whether the target changed. The second test sends an updater inside an OperationUpdatedRequest
 * through DataContractSerializer and checks that only the recorded changes arrive.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Agent.Contracts;
using Xunit;

namespace PluginSystem.Tests
{
    public class PropertyCollectionUpdaterTests
    {
        [Fact]
        public void RecordsSetsAndRemovesAndAppliesThemOnce()
        {
            var source = new PropertyCollection { { "Progress", 0.5 }, { "Name", "a" } };
            var updater = new PropertyCollectionUpdater(source);
            updater["Progress"] = 1.0;
            updater.Remove("Name");
            updater["Output"] = new PropertyCollection { { "Directory", "/tmp/out" } };

            // Reads through the updater see the pending changes, while the source keeps its old
            // value.
            Assert.Equal(1.0, updater["Progress"]);
            Assert.False(updater.ContainsKey("Name"));
            Assert.Equal(0.5, source["Progress"]);
            // Set keys come first in the order they were set, and the removed key comes last, even
            // though Name was removed before Output was set.
            Assert.Equal(new[] { "Progress", "Output", "Name" }, updater.GetUpdatedProperties());

            var target = (IPropertyCollection)source.Clone();
            Assert.True(updater.ApplyTo(target));
            Assert.Equal(1.0, target["Progress"]);
            Assert.False(target.ContainsKey("Name"));
            Assert.Equal("/tmp/out", ((PropertyCollection)target["Output"])["Directory"]);
            // The target already holds these values, so a second ApplyTo reports no change.
            Assert.False(updater.ApplyTo(target));

            ((PropertyCollection)updater["Output"])["Directory"] = "/tmp/other";
            // Changing a value inside a nested collection counts as a change: ApplyTo returns true
            // again and carries the new directory into the target.
            Assert.True(updater.ApplyTo(target));
            Assert.Equal("/tmp/other", ((PropertyCollection)target["Output"])["Directory"]);
        }

        [Fact]
        public void SurvivesADataContractRoundTripWithOnlyItsChanges()
        {
            var id = Guid.NewGuid();
            // "Unchanged" exists only in the source and is never set, so it is not a recorded
            // change.
            var updater = new PropertyCollectionUpdater(new PropertyCollection { { "Unchanged", 1 } });
            updater["QueriedInput"] = new PropertyCollection { { "Format", id }, { "Files", new PropertyCollection { { "a", "b.amx" } } } };
            // Removing a key the source lacks is still recorded, and the removal later takes
            // effect on a target that has the key.
            updater.Remove("Canceled");
            var request = new OperationUpdatedRequest { OperationId = id, Properties = updater };

            var serializer = new DataContractSerializer(typeof(OperationUpdatedRequest));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, request);
            // The stream must be rewound before reading, or ReadObject starts at its end.
            stream.Position = 0;
            var received = (OperationUpdatedRequest)serializer.ReadObject(stream);

            Assert.False(received.Properties.ContainsKey("Unchanged"));
            var target = new PropertyCollection { { "Canceled", true } };
            Assert.True(received.Properties.ApplyTo(target));
            Assert.False(target.ContainsKey("Canceled"));
            // After the round trip, nested values are still PropertyCollection instances and the
            // Guid is still a Guid.
            var queried = Assert.IsType<PropertyCollection>(target["QueriedInput"]);
            Assert.Equal(id, queried["Format"]);
            Assert.Equal("b.amx", ((PropertyCollection)queried["Files"])["a"]);
        }
    }
}

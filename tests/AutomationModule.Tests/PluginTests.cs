/*
 * Checks that the plug-in's definition file and its processor factory agree. The test reads the
 * nested Id values from AutomationModule.xml in the test output folder and compares them with the
 * constants of AutomationModuleGuids. It then asks the factory for a processor for each Id.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AutomationModule.Processors;
using AutomationModule.Processors.Automation;
using Nordeno.PluginSystem.Plugin;
using Xunit;

namespace AutomationModule.Tests
{
    /// <summary>
    /// The plug-in as the host meets it: its definition file and its processor factory.
    /// </summary>
    public class PluginTests
    {
        private sealed class ProcessorContext : IProcessorContext
        {
            public Guid ProcessorId { get; set; }
        }

        [Fact]
        public void EachProcessorOfTheDefinitionFileIsKnownAndGetsAProcessor()
        {
            var definition = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutomationModule.xml"));
            // Only Property elements named Id that sit inside another Property count, so any Id of
            // the outer plug-in entry is left out.
            var ids = definition.Descendants("Property")
                .Where(p => (string)p.Element("Name") == "Id" && p.Ancestors("Property").Any())
                .Select(p => p.Element("Value").Value)
                .ToList();
            // GetValue(null) treats every public field as a static string constant.
            var known = typeof(AutomationModuleGuids).GetFields().Select(f => (string)f.GetValue(null));

            // Sorting both sides ignores order but still catches a missing, extra or repeated Id.
            Assert.Equal(known.OrderBy(id => id), ids.OrderBy(id => id));
            foreach (var id in ids)
            {
                Assert.IsType<AutomationModuleProcessor>(new ProcessorFactory().CreateProcessor(new ProcessorContext { ProcessorId = new Guid(id) }));
            }
        }
    }
}

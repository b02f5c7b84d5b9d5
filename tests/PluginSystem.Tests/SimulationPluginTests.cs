using System;
using Nordeno.PluginSystem.Plugin;
using Xunit;

namespace PluginSystem.Tests
{
    public class SimulationPluginTests
    {
        private sealed class ProcessorContext : IProcessorContext
        {
            public Guid ProcessorId { get; set; }
        }

        [Theory]
        [InlineData("D57A56E8-20CC-4B3B-A0C0-C5B0E7DF37B4", "SimulationOperation")]
        [InlineData("CACCB942-346F-4392-A75C-CD2F3A526677", "SimulationSettingsOperation")]
        [InlineData("CEA6CC2D-77A4-4160-9609-94C450226FDC", "SaveDeformedPartOperation")]
        public void TheFactoryHandsOutTheProcessorOfEachId(string processorId, string processor)
        {
            var factory = new SimulationPlugin.ProcessorFactory();
            Assert.Equal(processor, factory.CreateProcessor(new ProcessorContext { ProcessorId = new Guid(processorId) }).GetType().Name);
        }

        [Fact]
        public void TheFactoryRefusesAnotherId()
        {
            Assert.Throws<ProcessorNotFoundException>(() => new SimulationPlugin.ProcessorFactory().CreateProcessor(new ProcessorContext { ProcessorId = Guid.NewGuid() }));
        }
    }
}

/*
 * Checks that SimulationPlugin.ProcessorFactory returns a SimulationOperation processor for one
 * fixed processor id and throws ProcessorNotFoundException for a random one. The local context
 * supplies only the processor id.
 */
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

        [Fact]
        public void TheFactoryHandsOutTheProcessorOfItsId()
        {
            var factory = new SimulationPlugin.ProcessorFactory();
            Assert.Equal("SimulationOperation", factory.CreateProcessor(new ProcessorContext { ProcessorId = new Guid("D57A56E8-20CC-4B3B-A0C0-C5B0E7DF37B4") }).GetType().Name);
        }

        [Fact]
        public void TheFactoryRefusesAnotherId()
        {
            // A fresh random id stands for any id the factory does not know.
            Assert.Throws<ProcessorNotFoundException>(() => new SimulationPlugin.ProcessorFactory().CreateProcessor(new ProcessorContext { ProcessorId = Guid.NewGuid() }));
        }
    }
}

/*
 * Tests the plug-in host using this test assembly as the entry module, which contains an abstract
 * and a concrete IProcessorFactory. The service must accept a load, an unload and a second load of
 * the same id, and a PluginInstance must reach the concrete factory when asked for a processor.
 */
using System;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.PluginHost;
using Nordeno.PluginSystem.PluginHost.Contracts;
using Xunit;

namespace PluginSystem.Tests
{
    public class PluginHostTests
    {
        /// <summary>
        /// Being abstract, this type can't be instantiated; loading still has to succeed with it
        /// present in the assembly.
        /// </summary>
        public abstract class FactoryBase : IProcessorFactory
        {
            public abstract IProcessor CreateProcessor(IProcessorContext processorContext);
        }

        public sealed class Factory : FactoryBase
        {
            public override IProcessor CreateProcessor(IProcessorContext processorContext)
            {
                // This always throws, so seeing its exception at the assertion below proves this
                // factory was the one created and called.
                throw new ProcessorNotFoundException();
            }
        }

        [Fact]
        public void AnUnloadedPluginLoadsAgainAndOnlyItsConcreteFactoriesAreCreated()
        {
            var id = Guid.NewGuid();
            var entryModulePath = typeof(PluginHostTests).Assembly.Location;
            IService service = new PluginHostService(new HostExecutionContext());
            service.LoadPlugin(new LoadPluginRequest { PluginId = id, EntryModulePath = entryModulePath });
            service.UnloadPlugin(new UnloadPluginRequest { PluginId = id });
            // Reloading an id after unloading it must not throw.
            service.LoadPlugin(new LoadPluginRequest { PluginId = id, EntryModulePath = entryModulePath });

            var plugin = new PluginInstance(id);
            plugin.Load(entryModulePath);
            // CreateProcessor wraps the factory's exception in an InvalidOperationException.
            var error = Assert.Throws<InvalidOperationException>(() => plugin.CreateProcessor(new ProcessorContext(id)));
            Assert.IsType<ProcessorNotFoundException>(error.InnerException);
        }
    }
}

/*
 * Declares a factory that creates ScriptParameters; both overloads take a lazily created process
 * context.
 */
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.Views;
using Nordeno.PluginSystem.Plugin;
using System;

namespace AutomationModule.WindowFactories
{
    public interface IScriptParametersFactory
    {
        ScriptParameters Create(ISchemaManager schemaManager, Lazy<IProcessContext> lazyProcessContext);
        /// <summary>
        /// Builds from a script id instead of a schema manager.
        /// </summary>
        ScriptParameters Create(long scriptId, Lazy<IProcessContext> lazyProcessContext);
    }
}

/*
 * Declares an asynchronous contract for running a script description, given an owner window and a
 * lazily created process context.
 */
using AutomationModule.ContextHelp.GeneralModel;
using Nordeno.PluginSystem.Plugin;
using System;
using System.Windows;
using System.Threading.Tasks;

namespace AutomationModule
{
    public interface IFavoriteScriptExecutor
    {
        Task ExecuteAsync(Window owner, Lazy<IProcessContext> lazyProcessContext, ScriptDescription scriptDescription);
    }
}

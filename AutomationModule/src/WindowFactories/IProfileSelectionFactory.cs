/*
 * Declares a factory for the ProfileSelection window, handing it a lazily created process context.
 */
using AutomationModule.Views;
using Nordeno.PluginSystem.Plugin;
using System;
using System.Windows;

namespace AutomationModule.WindowFactories
{
    public interface IProfileSelectionFactory
    {
        ProfileSelection Create(Lazy<IProcessContext> lazProcessContext);
    }
}

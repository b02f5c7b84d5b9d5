/*
 * Loads one plug-in assembly and creates processors from the factory types it contains. Load keeps
 * a reference to the assembly. The first CreateProcessor instantiates every factory type found in
 * it and caches them, and later calls reuse that list until Unload releases them. A shared lock
 * serializes Load, Unload and CreateProcessor.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Nordeno.PluginSystem.Plugin;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// Represents a loaded plug-in instance.
	/// </summary>
	internal sealed class PluginInstance : IDisposable
	{
		private readonly Guid _pluginId;
		private readonly object _thisLock = new object();
		private Assembly _entryModule;
		private System.Collections.Generic.IEnumerable<IProcessorFactory> _processorFactories;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public PluginInstance(Guid pluginId)
		{
			_pluginId = pluginId;
		}

		/// <summary>
		/// Releases resources.
		/// </summary>
		public void Dispose()
		{
			if (_processorFactories != null)
			{
				foreach (var processorFactory in _processorFactories)
				{
					var disposable = processorFactory as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				_processorFactories = null;
			}
		}

		/// <summary>
		/// Loads the plug-in from the specified module.
		/// </summary>
		public void Load(string entryModulePath)
		{
			AssemblyResolver.Install();

			lock (_thisLock)
			{
				Trace.TraceInformation("Loading plug-in \"{0}\"...", entryModulePath);
				// LoadFrom reads the assembly from the given path into the current application
				// domain.
				_entryModule = Assembly.LoadFrom(entryModulePath);
				Trace.TraceInformation("Loaded plug-in.");
			}
		}

		/// <summary>
		/// Unloads the plug-in.
		/// </summary>
		public void Unload()
		{
			lock (_thisLock)
			{
				Trace.TraceInformation("Unloading plug-in...");
				_entryModule = null;
				Dispose();
				Trace.TraceInformation("Unloaded plug-in.");
			}
		}

		/// <summary>
		/// Creates a processor for the specified processor context.
		/// </summary>
		public IProcessor CreateProcessor(IProcessorContext processorContext)
		{
			lock (_thisLock)
			{
				// Discovered once: every concrete class assignable to IProcessorFactory is created
				// with its parameterless constructor, and ToList fixes the list so the instances are
				// reused.
				if (_processorFactories == null)
				{
					System.Collections.Generic.IEnumerable<Type> processorFactoryTypes = _entryModule.GetTypes().Where(t => !t.IsAbstract && typeof (IProcessorFactory).IsAssignableFrom(t));
					_processorFactories = processorFactoryTypes.Select(t => Activator.CreateInstance(t)).Cast<IProcessorFactory>().ToList();
				}

				// An assembly without factory types fails every call here, since the empty list
				// stays cached.
				if (!_processorFactories.Any())
				{
					throw new InvalidOperationException("No processor factories found.");
				}

				// Try to create the processor with each processor factory
				Exception lastProcessorNotFoundException = null;
				// Factories are tried in discovery order and the first one that returns wins; only
				// ProcessorNotFoundException moves on to the next, and any other exception
				// propagates.
				foreach (IProcessorFactory processorFactory in _processorFactories)
				{
					try
					{
						return processorFactory.CreateProcessor(processorContext);
					}
					catch (ProcessorNotFoundException ex)
					{
						lastProcessorNotFoundException = ex;
					}
				}

				// Keeps only the last factory's not-found exception as the inner exception.
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "None of processor factories could create {0} processor.", processorContext.ProcessorId), lastProcessorNotFoundException);
			}
		}
	}
}

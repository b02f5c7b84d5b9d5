/*
 * Carries the processor identifier from an add-operation request to the plug-in's processor
 * factories, exposing it only through the IProcessorContext interface.
 */
using System;
using Nordeno.PluginSystem.Plugin;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// A processor context.
	/// </summary>
	internal sealed class ProcessorContext : IProcessorContext
	{
		private readonly Guid _processorId;

		/// <summary>
		/// Initializes a new <see cref="ProcessorContext"/> instance with the provided processor identifier.
		/// </summary>
		public ProcessorContext(Guid processorId)
		{
			_processorId = processorId;
		}

		/// <inherit-doc />
		Guid IProcessorContext.ProcessorId
		{
			get
			{
				return _processorId;
			}
		}
	}
}

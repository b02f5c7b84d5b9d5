/*
 * Tells a processor factory the identifier of the processor requested.
 */
namespace Nordeno.PluginSystem.Plugin
{
	using System;


	public interface IProcessorContext
	{
		Guid ProcessorId { get; }
	}
}

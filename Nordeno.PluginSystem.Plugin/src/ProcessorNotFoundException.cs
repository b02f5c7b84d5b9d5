namespace Nordeno.PluginSystem.Plugin
{
	using System;


	/// <summary>
	/// Thrown by a factory that does not offer the processor asked for.
	/// </summary>
	public class ProcessorNotFoundException : Exception
	{
		public ProcessorNotFoundException()
			: base("Processor not found.")
		{
		}
	}
}

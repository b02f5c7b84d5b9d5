namespace Nordeno.PluginSystem.Plugin
{
	/// <summary>
	/// Creates the processors of a plug-in. The host creates every implementation in the plug-in's
	/// entry module with its public parameterless constructor.
	/// </summary>
	public interface IProcessorFactory
	{
		/// <exception cref="ProcessorNotFoundException">The factory does not offer the processor.</exception>
		IProcessor CreateProcessor(IProcessorContext processorContext);
	}
}

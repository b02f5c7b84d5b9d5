/*
 * Maps the processor id in the host's context to a new instance of the matching processor,
 * creating a fresh object on each call. An id that matches none of the five ProcessorId values
 * raises ProcessorNotFoundException.
 */
using Nordeno.PluginSystem.Plugin;

namespace FakePlugin
{
	public sealed class ProcessorFactory :
		IProcessorFactory
	{
		public IProcessor CreateProcessor(IProcessorContext context)
		{
			if (context.ProcessorId == Processors.MainOperation.ProcessorId)
			{
				return new Processors.MainOperation();
			}
			else if (context.ProcessorId == Processors.ChangeLabelOperation.ProcessorId)
			{
				return new Processors.ChangeLabelOperation();
			}
			else if (context.ProcessorId == Processors.MagicsProgressTestOperation.ProcessorId)
			{
				return new Processors.MagicsProgressTestOperation();
			}
			else if (context.ProcessorId == Processors.MagicsQueryInputTestOperation.ProcessorId)
			{
				return new Processors.MagicsQueryInputTestOperation();
			}
			else if (context.ProcessorId == Processors.MagicsIOTestOperation.ProcessorId)
			{
				return new Processors.MagicsIOTestOperation();
			}

			throw new ProcessorNotFoundException();
		}
	}
}

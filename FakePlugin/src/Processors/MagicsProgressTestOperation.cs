/*
 * Processor that copies the input file to the output path when both are known, then reports
 * progress 0.0, 0.1 and so on up to 1.0 about once per second. Cancellation is checked before each
 * update.
 */
using System;
using FakePlugin.Utilities;
using Nordeno.PluginSystem.Plugin;
using PropertyCollection = Nordeno.PluginSystem.PropertyCollection;

namespace FakePlugin.Processors
{
	public sealed class MagicsProgressTestOperation: IProcessor
	{
		public static readonly Guid ProcessorId = new Guid("712D0A47-C0AD-4E88-8970-13A2BBA9FE42");

		IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState)
		{
			Action mainAction = () =>
			{
				var filesInfo = OperationContext.GetInOutFiles(processContext);
				var inputFile = filesInfo.Item1;
				var outputFile = filesInfo.Item2;
				if(inputFile != null && outputFile != null)
					System.IO.File.Copy(inputFile, outputFile, true);
				
				// The inclusive bound gives eleven updates, from 0/10 to 10/10.
				for (int i = 0; i <= 10; i++)
				{
					// Cancellation throws OperationCanceledException, which reaches the caller
					// through EndInvoke in EndProcess.
					processContext.CancelationToken.ThrowIfCancellationRequested();
					
					using (var progressProperties = processContext.UpdateProperties())
					{
						progressProperties.Target["Progress"] = i / 10.0;
						progressProperties.Commit();
					}
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
				}
			};

			return mainAction.BeginInvoke(asyncCallback, asyncState);
		}

		void IProcessor.EndProcess(IAsyncResult asyncResult)
		{
			((Action)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate).EndInvoke(asyncResult);
		}
	}
}

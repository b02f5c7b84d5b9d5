/*
 * Processor that loads the input database named by the host, reverses the characters of each part
 * name on each platform, and saves the result to the output path. The work runs on a dedicated STA
 * thread that is started and joined inside a delegate invoked asynchronously, and EndProcess
 * completes that delegate.
 */
using System;
using FakePlugin.AM;
using FakePlugin.Utilities;
using Nordeno.PluginSystem.Plugin;
using System.Threading;
using System.Windows;

namespace FakePlugin.Processors
{
	public sealed class ChangeLabelOperation : IProcessor
	{
		public static readonly Guid ProcessorId = new Guid("8164DFC3-CC03-4E85-9CF7-C829776FA47B");
		
		IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState)
		{
			Action mainAction = () =>
			{
				Exception error = null;
				// An exception on the worker thread is shown, stored in error, and rethrown after
				// Join, so it surfaces from EndInvoke in EndProcess.
				var thread = new Thread(() =>
				{
					try
					{
						var inOutFiles = OperationContext.GetInOutFiles(processContext);
						var inputFilePath = inOutFiles.Item1;
						var outputFilePath = inOutFiles.Item2;
					
						var db = new Database();
						db.LoadFile(inputFilePath);

						NameReverterDelegate nameReverter = delegate(AM.Part part)
						{
							// Reverses the name in place, for example "Part1" becomes "1traP".
							var charArray = part.Name.ToCharArray();
							Array.Reverse(charArray);
							part.Name = new string(charArray);
						};
						
						var numPlatforms = db.GetNumPlatforms();
						for (int i = 0; i < numPlatforms; i++)
						{
							var platform = db.GetPlatform(i);
							var numParts = platform.GetNumParts();
							for (int j = 0; j < numParts; j++)
								nameReverter(platform.GetPart(j));
						}

						db.SaveFile(outputFilePath);
					}
					catch (Exception exc)
					{
						MessageBox.Show(exc.Message);
						error = exc;
					}
				});

				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				thread.Join();
				if (error != null)
					throw error;
			};

			// EndProcess depends on this result being the delegate's AsyncResult, because it casts
			// it back to reach the delegate.
			return mainAction.BeginInvoke(asyncCallback, asyncState);
		}

		void IProcessor.EndProcess(IAsyncResult asyncResult)
		{
			((Action)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate).EndInvoke(asyncResult);
		}
	}
}

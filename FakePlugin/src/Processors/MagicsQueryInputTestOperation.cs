/*
 * Processor that asks the host to write its current AMX database into a new temp directory by
 * committing a "QueryInput" descriptor, waits up to ten seconds for any properties-changed
 * notification, then copies the one file it finds into the output directory under the same file
 * name. The temp directory is deleted in the finally block whether the query succeeds or fails.
 */
using System;
using System.IO;
using System.Threading;
using FakePlugin.Utilities;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Plugin;

namespace FakePlugin.Processors
{
	class MagicsQueryInputTestOperation : IProcessor
	{
		public static readonly Guid ProcessorId = new Guid("304C95F9-14C6-4327-934A-8A934F34C27D");

		IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback,
			object asyncState)
		{
			Action mainAction = () =>
			{
				var inOutFiles = OperationContext.GetInOutFiles(processContext);
				// Only the directory of the output path is used; the copied file keeps the name
				// the host gave it.
				var outputFilePath = Path.GetDirectoryName(inOutFiles.Item2);
				var tempDirectory = new TempDirectory();

				try
				{
					PropertiesChangedEventArgs operationPropertyChangedEventArgs = null;
					processContext.PropertiesChanged += (sender, e) =>
					{
						operationPropertyChangedEventArgs = e;
					};

					using (var propertiesUpdater = processContext.UpdateProperties())
					{
						
						var inputDescriptor = new PropertyCollection();
						inputDescriptor.Add("Format", KnownDataFormats.Amx);
						inputDescriptor.Add("Storage", KnownStorageTypes.FileSystem);
						inputDescriptor.Add("Directory", tempDirectory.GetPath());

						propertiesUpdater.Target["QueryInput"] = inputDescriptor;

						propertiesUpdater.Commit();
					}
					
					// Any property change ends the wait, not only the reply to this query; a
					// timeout throws ArgumentException.
					bool spinResult = SpinWait.SpinUntil(() => operationPropertyChangedEventArgs != null, TimeSpan.FromSeconds(10.0));
					if (!spinResult)
					{
						throw new ArgumentException("No changed properties paths available.");
					}

					object queriedInput = null;
					using (var readProperties = processContext.ReadProperties())
					{
						readProperties.Target.TryGetValue("QueriedInput", out queriedInput);
						var queriedInputProperties = queriedInput as PropertyCollection;
						string[] receivedFiles = Directory.GetFiles(tempDirectory.GetPath());
						// Exactly one received file is required; zero files or several throw.
						if (receivedFiles.Length != 1)
							throw new ApplicationException("Unexpected input from magics.");
						string outputFilePathFull = Path.Combine(outputFilePath, Path.GetFileName(receivedFiles[0]));
						File.Copy(receivedFiles[0], outputFilePathFull, true);
					}
				}
				finally
				{
					tempDirectory.Dispose();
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

/*
 * Processor that runs each format verificator against the host. It loads the input database and
 * builds a copy with renamed unique parts. For each verificator it queries the host's input and
 * compares it with the original, then applies the renamed copy and compares again. After each
 * verificator the original input file is applied back, so the next one starts from the same host
 * state. Trace output goes to a dated log file in the output folder, and any failed step makes the
 * processor throw with the failure count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using FakePlugin.AM;
using FakePlugin.FormatVerificators;
using FakePlugin.Utilities;
using Nordeno.PluginSystem.Plugin;

namespace FakePlugin.Processors
{
	public sealed class MagicsIOTestOperation : IProcessor
	{
		public const string PartNameTemplate = "Magics.IO.Plugin.Part ";
		public static readonly Guid ProcessorId = new Guid("FAA26331-C4D2-494C-8854-D4101827DA8B");
		
		/// <summary>
		/// Saving and reloading through a temp file gives an independent copy, so the renames do
		/// not touch initialDatabase. Unique part i is named PartNameTemplate followed by i, for
		/// example the template plus "2" for index 2.
		/// </summary>
		Database ChangeDataBase(Database initialDatabase)
		{
			var tempDirectory = new TempDirectory();
			var tempDbPath = Path.Combine(tempDirectory.GetPath(), "initDB.matamx");
			initialDatabase.SaveFile(tempDbPath);
			var changedDatabase = new Database();
			changedDatabase.LoadFile(tempDbPath);
			int partsNumber = changedDatabase.GetNumUniqueParts();
			for (int i = 0; i < partsNumber; i++)
				changedDatabase.GetUniquePart(i).Name = PartNameTemplate + i;
			return changedDatabase;
		}
		
		IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState)
		{
			Action mainAction = () =>
			{
				var inOutFiles = OperationContext.GetInOutFiles(processContext);
				var inputFilePath = inOutFiles.Item1;
				var outputFolderPath = Path.GetDirectoryName(inOutFiles.Item2);
				// The file name carries the current date, so runs on the same day write to the
				// same log file.
				var logFile = Path.Combine(outputFolderPath, "log_" + DateTime.Now.Date.ToString("d-MM-yy") + ".txt");
				var textListener = new TextWriterTraceListener(logFile);
				Trace.Listeners.Add(textListener);
				
				try
				{
					var tempDirectory = new TempDirectory();
					var changedFilePath = Path.Combine(tempDirectory.GetPath(), "changedDatabase.MatAMX");
					var initDB = new Database();
					initDB.LoadFile(inputFilePath);
					var changedDb = ChangeDataBase(initDB);
					changedDb.SaveFile(changedFilePath);
					
					Trace.WriteLine("Save changed db to: " + changedFilePath);
					Trace.WriteLine("========================================");

					var verificatorsList = new List<IFormatVerificator<Database>>();
					
					IFormatVerificator<Database> amxVerificator = new AmxFormatVerificator<Database>();
					verificatorsList.Add(amxVerificator);
					
					int currentTest = 0;
					int failedTests = 0;
					foreach(var verificator in verificatorsList)
					{
						Trace.WriteLine("Start: " + verificator.Name + "{" + verificator.FormatGuid.ToString() + "}");
						Trace.WriteLine("========================================");
						try
						{
							using (var updater = processContext.UpdateProperties())
							{
								// Progress is the share of verificators already finished, for
								// example 0.5 before the second of two.
								updater.Target["Progress"] = (double)currentTest / verificatorsList.Count;
								updater.Commit();
							}
							
							Trace.WriteLine("   QueryInput.");
							verificator.QueryInput(processContext);
							verificator.VerifyQueryInputResult(processContext, initDB);
							Trace.WriteLine("       Succceeded.");

							Trace.WriteLine("   ApplyOutput.");
							verificator.QueryApplyOutput(processContext, changedFilePath);
							verificator.VerifyApplyOutputResult(processContext, changedDb);
							Trace.WriteLine("       Succeeded.");
						}
						catch (Exception ex)
						{
							// The failure is counted but not rethrown, so the remaining
							// verificators still run.
							failedTests++;
							Trace.TraceError(ex.GetBaseException().Message);
						}

						Trace.WriteLine("========================================");
						Trace.WriteLine(string.Format("Finish: {0}", verificator.Name));
						Trace.WriteLine("========================================");
						currentTest++;

						// A failed restore also counts as a failure and ends the loop, because
						// later verificators would start from a changed host database.
						try
						{
							//Restore initial db;
							amxVerificator.QueryApplyOutput(processContext, inputFilePath);
						}
						catch (Exception ex)
						{
							failedTests++;
							Trace.WriteLine("   Restore of initial database fails.");
							Trace.WriteLine("   This means that further tests can fail because of wrong state of database in Magics.");
							Trace.TraceError(string.Format("        Error message: {0}", ex.GetBaseException().Message));
							break;
						}
					}

					// Removing and closing the listener before the throw below lets the log be
					// written out first; the finally block removes it again for paths that skip
					// this line.
					Trace.Listeners.Remove(textListener);
					textListener.Close();
					
					if (failedTests != 0)
						throw new ApplicationException(string.Format("{0} tests failed. See details in log", failedTests));
				}
				finally
				{
					Trace.Listeners.Remove(textListener);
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

/*
 * Reads the host's "Input" and "Output" properties and turns them into an input file path and an
 * output file path. The input path is the first string value found in the directory entries of
 * Input's "Files" collection. The output path is Output's "Directory" joined with the input file's
 * name, and that directory is created if it does not exist.
 */
using System;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Plugin;
using System.Collections.Generic;
using System.IO;

namespace FakePlugin.Utilities
{
	using Property = System.Collections.Generic.KeyValuePair<string, object>;
	using PropertyCollection = Nordeno.PluginSystem.PropertyCollection;

	public sealed class OperationContext
	{
		public static Tuple<string, string> GetInOutFiles(IProcessContext processContext)
		{
			object inputProperties = null;
			object outputProperties = null;
			using (var processProperties = processContext.ReadProperties())
			{
				processProperties.Target.TryGetValue("Input", out inputProperties);
				processProperties.Target.TryGetValue("Output", out outputProperties);
			}

			string inputFilePath = null;
			string outputFilePath = null;

			// Parsing Input
			if (inputProperties != null)
			{
				var privateInputProperties = inputProperties as IPropertyCollection;
				var privateFilesInputProperties = privateInputProperties["Files"] as IPropertyCollection;
				// The loop stops at the first directory entry whose first value is a string;
				// earlier entries whose first value is not a string are skipped.
				foreach (Property directoryProperties in privateFilesInputProperties)
				{
					var directoryProperty = directoryProperties.Value as PropertyCollection;
					foreach (Property fileProperty in directoryProperty)
					{
						inputFilePath = fileProperty.Value as string;
						break;
					}

					if (inputFilePath != null)
					{
						break;
					}
				}
			}

			if (outputProperties != null)
			{
				// Parsing Output
				var privateOutputProperties = outputProperties as IPropertyCollection;
				outputFilePath = privateOutputProperties["Directory"] as string;
				// Without an input path the output stays the bare directory string. Otherwise, for
				// example, directory "out" and input "in\a.matamx" give "out\a.matamx".
				if (!string.IsNullOrEmpty(inputFilePath) && !string.IsNullOrEmpty(outputFilePath))
				{
					if (!Directory.Exists(outputFilePath))
						Directory.CreateDirectory(outputFilePath);

					outputFilePath = Path.Combine(outputFilePath, Path.GetFileName(inputFilePath));
				}
			}

			// Either item is null when its property is absent.
			return Tuple.Create(inputFilePath, outputFilePath);
		}
	}
}

/*
 * Initialize must be called first to supply the lazy process context. Each getter then reads the
 * properties through a reader that it disposes before returning.
 */
namespace Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls
{
	using System;
	using System.IO;
	using System.Linq;

	/// <summary>
	/// Reads the operation's scene from its <c>Input</c> property, and its output folder from its <c>Output</c> property, which it creates.
	/// </summary>
	public class PluginFileManagement : IPluginFileManagement
	{
		private Lazy<IProcessContext> _processContext;

		public void Initialize(Lazy<IProcessContext> processContext)
		{
			_processContext = processContext;
		}

		public string GetOutputDir()
		{
			string directory;
			using (var properties = _processContext.Value.ReadProperties())
			{
				directory = ((IPropertyCollection)properties.Target["Output"])["Directory"] as string;
			}

			// CreateDirectory does nothing when the folder already exists, and throws when Output
			// holds no string Directory.
			Directory.CreateDirectory(directory);
			return directory;
		}

		public string GetInputFile()
		{
			using (var properties = _processContext.Value.ReadProperties())
			{
				object input;
				// Example: Files {a: {Path: "s.scene"}} gives "s.scene". Nested values that are
				// not strings are skipped, and an empty Files gives null.
				return properties.Target.TryGetValue("Input", out input)
					? ((IPropertyCollection)((IPropertyCollection)input)["Files"]).Values.OfType<IPropertyCollection>().SelectMany(d => d.Values).OfType<string>().FirstOrDefault()
					: null;
			}
		}
	}
}

namespace Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls
{
	using System;
	using System.IO;

	/// <summary>
	/// Reads the operation's output folder from its <c>Output</c> property, and creates the folder.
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

			Directory.CreateDirectory(directory);
			return directory;
		}
	}
}

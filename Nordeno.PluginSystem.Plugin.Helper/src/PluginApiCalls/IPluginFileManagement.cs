namespace Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls
{
	using System;

	/// <summary>
	/// The files of the operation that a plug-in runs.
	/// </summary>
	public interface IPluginFileManagement
	{
		void Initialize(Lazy<IProcessContext> processContext);

		/// <summary>
		/// The folder where the operation's output goes.
		/// </summary>
		string GetOutputDir();

		/// <summary>
		/// The scene that the host application hands in: the first file of the operation's input, or null when it gives none.
		/// </summary>
		string GetInputFile();
	}
}

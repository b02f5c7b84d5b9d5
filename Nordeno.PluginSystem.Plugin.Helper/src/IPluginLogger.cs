namespace Nordeno.PluginSystem.Plugin.Helper
{
	using System;

	/// <summary>
	/// The log of a plug-in; a message with arguments is a format string.
	/// </summary>
	public interface IPluginLogger
	{
		void Info(string message);

		void Warn(string message);

		void Error(string message, params object[] args);

		void Error(string message, Exception exception, params object[] args);
	}
}

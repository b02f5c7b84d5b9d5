namespace Nordeno.PluginSystem.Plugin.Helper
{
	using System;
	using System.Reflection;
	using log4net;
	using log4net.Appender;
	using log4net.Config;
	using log4net.Layout;

	/// <summary>
	/// Writes a plug-in's log into one file through the log4net repository of the plug-in's assembly,
	/// where the plug-in's own log4net loggers write too; a newer log file takes the place of the one before.
	/// </summary>
	internal sealed class PluginLogger : IPluginLogger
	{
		private readonly ILog _log;

		public PluginLogger(string logFilePath, Assembly assembly)
		{
			var layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
			layout.ActivateOptions();
			var appender = new FileAppender { File = Environment.ExpandEnvironmentVariables(logFilePath), AppendToFile = true, Layout = layout };
			appender.ActivateOptions();
			var repository = LogManager.GetRepository(assembly);
			repository.ResetConfiguration();
			BasicConfigurator.Configure(repository, appender);
			_log = LogManager.GetLogger(assembly, assembly.GetName().Name);
		}

		public void Info(string message) => _log.Info(message);

		public void Warn(string message) => _log.Warn(message);

		public void Error(string message, params object[] args) => _log.Error(Format(message, args));

		public void Error(string message, Exception exception, params object[] args) => _log.Error(Format(message, args), exception);

		private static string Format(string message, object[] args) => args.Length == 0 ? message : string.Format(message, args);
	}
}

/*
 * Checks whether a script produced its expected output file, then reports success or failure
 * through the plug-in logger and the user notifier.
 */
using Nordeno.PluginSystem.Plugin.Helper;
using System;
using System.IO;
using Strings;

namespace AutomationModule.Helper
{
    public class ResultNotification : IResultNotification
    {
        private readonly IUserNotification _userNotification;
        private readonly IPluginLogger _pluginLogger;

        public ResultNotification(IUserNotification userNotification, IPluginLogger pluginLogger)
        {
            _userNotification = userNotification;
            _pluginLogger = pluginLogger;
        }

        public bool NotifyUserAboutResult(string expectedFileName, string inputFileName)
        {
            if (File.Exists(expectedFileName))
            {
                _pluginLogger.Info($"{StringTable.GetString58()}{expectedFileName}{StringTable.GetString59()}");
                _userNotification.Info(StringTable.GetString60());
                return true;
            }

            // One tick count goes into both the log entry and the error dialog, so the two can be
            // matched.
            var dateTime = DateTime.Now.Ticks;

            // On failure the input file is copied to the expected name before false is returned, so
            // a run that starts next finds the copy in place; a failed copy is logged.
            try
            {
                File.Copy(inputFileName, expectedFileName);
            }
            catch (Exception exception)
            {
                _pluginLogger.Error(exception.Message, exception);
            }
            _pluginLogger.Error(string.Format(StringTable.GetString61(), expectedFileName, dateTime), Array.Empty<object>());
            // A null opener with log visibility set to true gives a dialog whose only extra button
            // opens the log.
            _userNotification.ReportError(string.Format(StringTable.GetString62(), dateTime), StringTable.GetString63(), null, true);
            return false;
        }
    }
}

/*
 * Turns script output into user notifications. The raw text is logged and then passed to the
 * output filter. Each non-empty severity, in the order info, warning, error, is reported as its
 * own notification, so one output can raise up to three.
 */
using AutomationModule.Helper.ActionManagement;
using Nordeno.PluginSystem.Plugin.Helper;
namespace AutomationModule.Helper.ScriptManagement
{
    public class ScriptOutputReporter : IScriptOutputReporter
    {
        private readonly IUserNotification _userNotification;
        private readonly IScriptOutputFiltering _scriptOutputFiltering;
        private readonly IPluginLogger _pluginLogger;
        public ScriptOutputReporter(IUserNotification userNotification, IScriptOutputFiltering scriptOutputFiltering, IPluginLogger pluginLogger)
        {
            _userNotification = userNotification;
            _scriptOutputFiltering = scriptOutputFiltering;
            _pluginLogger = pluginLogger;
        }
        public void NotifyUsersBasedOnContent(string content, IFileOrFolderOpening fileOrFolderOpening = null)
        {
            _pluginLogger.Info(HelperFunctionResources.entering_NotifyUsersBasedOnContent_function);
            // Logs the whole unfiltered output at warning level before filtering.
            _pluginLogger.Warn(HelperFunctionResources.content_warning_msg + content);
            var parsedContent = _scriptOutputFiltering.Filter(content);
            // Stays empty when no file or folder is given; otherwise it holds an "Open" label
            // naming a file or folder, ending with a period, shared by all notifications.
            var fileModelLink = string.Empty;
            if (fileOrFolderOpening != null)
            {
                var fileOrFolderText = fileOrFolderOpening.IsFile ? HelperFunctionResources.File : HelperFunctionResources.Folder;
                fileModelLink = $"{HelperFunctionResources.Open}{fileOrFolderText}.";
            }
            // A line holding more than one severity separator can appear in several of these
            // notifications.
            if (!string.IsNullOrEmpty(parsedContent.Info))
            {
                _userNotification.ReportInfo(parsedContent.Info, fileModelLink, fileOrFolderOpening, false);
            }
            if (!string.IsNullOrEmpty(parsedContent.Warning))
            {
                _userNotification.Warn(parsedContent.Warning, fileModelLink, fileOrFolderOpening, false);
            }
            if (!string.IsNullOrEmpty(parsedContent.Error))
            {
                _userNotification.ReportError(parsedContent.Error, fileModelLink, fileOrFolderOpening, false);
            }
        }
    }
}

/*
 * General message dialog behaviour: it shows a given title and text and always offers a close
 * button. It can also offer a second button that either opens the log file or runs a
 * folder-opening action. Which of those two the B button does is fixed once, in the constructor,
 * from its label.
 */
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.UiSync;
using Nordeno.PluginSystem.Plugin.Helper;
using System;
using System.Diagnostics;

namespace AutomationModule.Helper.MessageDialogBehaviour
{
    public class MessageDialogBehaviour : IMessageDialogBehaviour
    {
        private readonly string pathOfLogFile;
        private readonly IPluginLogger pluginLog;
        private readonly IFileOrFolderOpening fileOpening;
        private readonly string title;
        private readonly string message;
        /// <summary>
        /// This field is never assigned, so this dialog has no A button and AbuttonDescription is
        /// null.
        /// </summary>
        private readonly (string, Action)? abuttonDescription;
        private readonly (string, Action)? bbuttonDescription;
        private readonly (string, Action)? cbuttonDescription;

        public MessageDialogBehaviour(string title, string description, bool showLog, IPluginLogger pluginLogger, string pathOfLogFile, IFileOrFolderOpening fileOrFolderOpening,
            string logButtonLabel = "LOG")
        {
            this.title = title;
            this.message = description;
            this.pathOfLogFile = pathOfLogFile;
            this.pluginLog = pluginLogger;
            this.fileOpening = fileOrFolderOpening;
            // When showLog is false, the B button stays null. Otherwise a label equal to
            // Messages.ShowReport opens the log file, and any other label runs ShowFolder.
            if (showLog)
            {
                this.bbuttonDescription = logButtonLabel == Messages.ShowReport
                    ? (logButtonLabel, ShowLog)
                    : (logButtonLabel, ShowFolder);
            }
            this.cbuttonDescription = (Texts.Close, Close);
        }

        public string Title => title;

        public string Description => message;

        public (string, Action)? AbuttonDescription => abuttonDescription;

        public (string, Action)? BbuttonDescription => bbuttonDescription;

        public (string, Action)? CbuttonDescription => cbuttonDescription;

        private void Close()
        {
            this.pluginLog.Info(Messages.MessageDialogBehaviour_LeaveWithoutReport);
        }

        private void ShowFolder()
        {
            this.fileOpening.Execute();
            this.pluginLog.Info(Messages.MessageDialogBehaviour_ShowedFolderOfDesfileAndVars);
        }

        private void ShowLog()
        {
            // Process.Start receives the stored path as it is. The log entry is written only if
            // that call returns without throwing.
            Process.Start(pathOfLogFile);
            this.pluginLog.Info(Messages.MessageDialogBehaviour_ShowedLog);
        }
    }
}

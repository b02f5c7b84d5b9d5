/*
 * Reports messages to the user. Info goes only to a toast, while ReportInfo, Warn and ReportError
 * also open a modal dialog whose icon and title follow the severity. The toast gets the message
 * cut to 500 characters, and the dialog gets the full message with the button message on a new
 * line. Each dialog is built and shown on a fresh STA thread, and the caller is blocked until it
 * closes.
 */
using System;
using System.Windows;
using AutomationModule.Helper.ActionManagement;
using ComponentUtilities;
using Strings;

namespace AutomationModule.Helper
{
    public class UserNotification : IUserNotification
    {
        private readonly IMessageDialogFactory _messageDialogFactory;
        private readonly string _pathToLogFile;
        private readonly IToast _toast;

        /// <summary>
        /// Only the log file path is read from the configuration, and only once, here.
        /// </summary>
        public UserNotification(IMessageDialogFactory messageDialogFactory, IConfiguration configuration, IToast toast)
        {
            _messageDialogFactory = messageDialogFactory;
            _pathToLogFile = configuration.PathOfLogFile;
            _toast = toast;
        }

        public void Info(string message)
        {
            _toast.NotifyUser(WrapText(message));
        }

        public void ReportInfo(string message, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false)
        {
            ReportUser(message, buttonMessage, fileOrFolderOpening, logButtonVisibility, MessageBoxImage.Information);
        }

        public void Warn(string warningMessage, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false)
        {
            ReportUser(warningMessage, buttonMessage, fileOrFolderOpening, logButtonVisibility, MessageBoxImage.Warning);
        }

        public void ReportError(string errorMessage, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false)
        {
            ReportUser(errorMessage, buttonMessage, fileOrFolderOpening, logButtonVisibility, MessageBoxImage.Error);
        }

        private void ReportUser(string message, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening, bool logButtonVisibility, MessageBoxImage messageBoxImage)
        {
            _toast.NotifyUser(WrapText(message));
            // An opener with IsFile true gets one label, any other opener gets a second, and a
            // null opener gets a third. With a null opener the extra button appears only when
            // logButtonVisibility is true.
            var buttonLabel = fileOrFolderOpening is { IsFile: true } ? StringTable.GetString67() : StringTable.GetString66();
            buttonLabel = fileOrFolderOpening is not null ? buttonLabel : StringTable.GetString68();
            var messageTitle = messageBoxImage switch
            {
                MessageBoxImage.Error => StringTable.GetString70(),
                MessageBoxImage.Warning => StringTable.GetString69(),
                _ => StringTable.GetString71()

            };
            // GetResult blocks until the dialog closes and rethrows any exception raised while the
            // dialog is created or shown.
            StaThreadExtensions.RunOnStaThread(() => _messageDialogFactory.CreateMessageDialogWindow(
                                messageTitle,
                                message + Environment.NewLine + buttonMessage,
                                logButtonVisibility || fileOrFolderOpening != null,
                                _pathToLogFile,
                                fileOrFolderOpening,
                                buttonLabel,
                                messageBoxImage
                                )
                                .ShowDialogToFront()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Keeps at most the first 500 characters, so 620 characters become 500 and shorter text is
        /// returned whole; null text throws.
        /// </summary>
        static string WrapText(string text)
        {
            return text.Substring(0, Math.Min(text.Length, 500));
        }
    }
}

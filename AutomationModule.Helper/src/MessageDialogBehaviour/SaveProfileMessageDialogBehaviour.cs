/*
 * Dialog behaviour offering three choices about the current profile, each logged before it acts. A
 * asks the user to save, B is the save-as choice, and C closes without saving. All three buttons
 * are set in the constructor, and the title and description come from fixed texts.
 */
using AutomationModule.Helper.UiSync;
using Nordeno.PluginSystem.Plugin.Helper;
using System;
using System.Windows;

namespace AutomationModule.Helper.MessageDialogBehaviour
{
    public class SaveProfileMessageDialogBehaviour : IMessageDialogBehaviour
    {
        private readonly IPluginLogger pluginLog;
        private readonly IUserProfileAsker userProfileAsker;
        private readonly Window parentWindow;
        private readonly (string, Action)? abuttonDescription;
        private readonly (string, Action)? bbuttonDescription;
        private readonly (string, Action)? cbuttonDescription;

        public SaveProfileMessageDialogBehaviour(IPluginLogger pluginLogger, IUserProfileAsker userProfileAsker, Window parentWindow)
        {
            this.pluginLog = pluginLogger;
            this.userProfileAsker = userProfileAsker;
            this.parentWindow = parentWindow;
            // Unlike the on-close and switch dialogs, this one fills the A slot too, and its save
            // goes to AskUserToSaveProfile.
            this.abuttonDescription = (Texts.OnCloseSaveProfileDialogBehaviour_SaveChanges, this.ClickSaveChanges);
            this.bbuttonDescription = (Texts.WhenSaveProfileDialogBehaviour_SaveProfileAs, this.WhenSaveProfileAs);
            this.cbuttonDescription = (Texts.Cancel, this.ClickCancel);
        }

        public string Title => Texts.WhenSaveProfileDialogBehaviour_Title;

        public string Description => Texts.WhenSaveProfileDialogBehaviour_Description;

        public (string, Action)? AbuttonDescription => abuttonDescription;

        public (string, Action)? BbuttonDescription => bbuttonDescription;

        public (string, Action)? CbuttonDescription => cbuttonDescription;

        private void ClickSaveChanges()
        {
            this.pluginLog.Info(Messages.IMessageDialogBehaviour_ClickSaveProfileChanges);
            // The save is handed to the asker. No result is checked and no discard fallback
            // follows, unlike ClickSaveChanges in the other profile dialogs.
            this.userProfileAsker.AskUserToSaveProfile();
        }

        private void ClickCancel()
        {
            this.pluginLog.Info(Messages.IMessageDialogBehaviour_ClickCancel);
            // Cancel is not only logged: it also calls CloseWithoutSavingProfile on the asker.
            this.userProfileAsker.CloseWithoutSavingProfile();
        }

        private void WhenSaveProfileAs()
        {
            this.pluginLog.Info(Messages.SaveProfileMessageDialogBehaviour_WhenSaveProfileAs);
        }
    }
}

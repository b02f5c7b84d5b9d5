/*
 * Dialog behaviour offering to save or discard profile changes. The B button saves them and the C
 * button discards them, both through IUserProfileAsker. The A button is never set, so it is null,
 * and the title and description come from fixed texts.
 */
using AutomationModule.Helper.UiSync;
using Nordeno.PluginSystem.Plugin.Helper;
using System;

namespace AutomationModule.Helper.MessageDialogBehaviour
{
    public class OnCloseSaveProfileDialogBehaviour : IMessageDialogBehaviour
    {
        private readonly IPluginLogger pluginLog;
        private readonly IUserProfileAsker userProfileAsker;
        private readonly (string, Action)? abuttonDescription;
        private readonly (string, Action)? bbuttonDescription;

        private readonly (string, Action)? cbuttonDescription;
        public OnCloseSaveProfileDialogBehaviour(IPluginLogger pluginLogger, IUserProfileAsker userProfileAsker)
        {
            this.pluginLog = pluginLogger;
            this.userProfileAsker = userProfileAsker;
            this.bbuttonDescription = (Texts.OnCloseSaveProfileDialogBehaviour_SaveChanges, this.ClickSaveChanges);
            this.cbuttonDescription = (Texts.OnCloseSaveProfileDialogBehaviour_DiscardChanges, this.ClickDiscardChanges);
        }

        public string Title => Texts.OnCloseSaveProfileDialogBehaviour_Title;

        public string Description => Texts.OnCloseSaveProfileDialogBehaviour_Description;

        public (string, Action)? AbuttonDescription => abuttonDescription;

        public (string, Action)? BbuttonDescription => bbuttonDescription;

        public (string, Action)? CbuttonDescription => cbuttonDescription;

        private void ClickSaveChanges()
        {
            this.pluginLog.Info(Messages.IMessageDialogBehaviour_ClickSaveProfileChanges);
            // When SaveProfileChanges returns false, the code falls back to DiscardProfileChanges,
            // so a false result still leads to a discard call.
            if (!this.userProfileAsker.SaveProfileChanges())
            {
                this.userProfileAsker.DiscardProfileChanges();
            }
        }

        private void ClickDiscardChanges()
        {
            // Discarding goes straight to the asker with no save attempt. It is the same call used
            // as the fallback in ClickSaveChanges.
            this.pluginLog.Info(Messages.IMessageDialogBehaviour_ClickDiscardProfileChanges);
            this.userProfileAsker.DiscardProfileChanges();
        }
    }
}

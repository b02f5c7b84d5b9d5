/*
 * Contract for the profile save flow: ask the user, then save changes, discard them, or close
 * without saving.
 */
namespace AutomationModule.Helper
{
    public interface IUserProfileAsker
    {
        bool AskUserToSaveProfile();

        bool SaveProfileChanges();

        void DiscardProfileChanges();

        void CloseWithoutSavingProfile();
    }
}

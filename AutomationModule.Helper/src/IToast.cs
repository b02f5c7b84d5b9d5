/*
 * Contract with a single method that passes a text message on to the user.
 */
namespace AutomationModule.Helper
{
    public interface IToast
    {
        void NotifyUser(string message);
    }
}

/*
 * Shows a Windows toast with a fixed title line from the string table, followed by the given
 * message.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using Strings;

namespace AutomationModule.Helper
{
    public class Toast : IToast
    {
        public void NotifyUser(string message)
        {
            new ToastContentBuilder()
                .AddText(StringTable.GetString65())
                .AddText(message)
                .Show();
        }
    }
}

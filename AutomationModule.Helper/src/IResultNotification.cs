/*
 * Contract that notifies the user about a result from expected output and input file names, and
 * returns a flag.
 */
using Microsoft.Toolkit.Uwp.Notifications;

namespace AutomationModule.Helper
{
    public interface IResultNotification
    {
        bool NotifyUserAboutResult(string expectedFileName, string inputFileName);
    }
}

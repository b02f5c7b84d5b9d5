/*
 * Declares a waitable result that exposes its typed application, and the exit statuses it can
 * report.
 */
using System;
using System.Windows.Threading;

namespace AutomationModule.Util.Application
{
    public interface IAutomationModuleAsyncResult<out T> where T : AutomationModuleApplicationBase
    {
        Exception Wait();

        /// <summary>
        /// Also reports the exit status as one of the four PluginExitStatus values.
        /// </summary>
        Exception Wait(out PluginExitStatus status);

        T Application { get; }
    }

    public enum PluginExitStatus
    {
        Success,
        Canceled,
        Aborted,
        Failed
    };
}

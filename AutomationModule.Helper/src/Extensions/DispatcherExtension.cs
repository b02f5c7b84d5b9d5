/*
 * Runs an action on the dispatcher's thread: directly when already on that thread, otherwise
 * queued with BeginInvoke at ContextIdle priority without waiting. A null dispatcher silently
 * drops the action.
 */
using System;
using System.Windows.Threading;

namespace AutomationModule.Helper.Extensions;

public static class DispatcherExtension
{
    public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
    {
        if (dispatcher == null)
        {
            return;
        }

        if (!dispatcher.CheckAccess())
        {
            dispatcher.BeginInvoke(action, DispatcherPriority.ContextIdle);
        }
        else
        {
            action();
        }
    }
}

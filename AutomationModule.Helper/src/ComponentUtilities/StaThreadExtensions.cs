/*
 * Runs a delegate on a new single-threaded-apartment thread and returns a task for its completion,
 * so callers that need an STA thread, such as WPF windows, can await it or block on it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentUtilities
{
    internal static class StaThreadExtensions
    {
        public static Task RunOnStaThread(this Action work)
        {
            var completion = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try
                {
                    work();
                    // Any result value marks success, and an exception from work faults the task
                    // rather than escaping the thread.
                    completion.SetResult(new object());
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return completion.Task;
        }
    }
}

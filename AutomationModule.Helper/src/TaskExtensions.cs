/*
 * Blocks the caller by polling a task every 500 ms; the generic form then returns the result or
 * rethrows the fault, and the other form only waits.
 */
using System.Threading;
using System.Threading.Tasks;

namespace AutomationModule.Helper
{
    public static class TaskExtensions
    {
        public static T SleepUntilResult<T>(this Task<T> task)
        {
            while (!task.IsCompleted) Thread.Sleep(500);
            return task.GetAwaiter().GetResult();
        }

        public static void SleepUntilResult(this Task task)
        {
            while (!task.IsCompleted) Thread.Sleep(500);
        }
    }
}

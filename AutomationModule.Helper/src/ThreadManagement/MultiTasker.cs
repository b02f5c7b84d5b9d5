/*
 * Runs lazily started asynchronous jobs in batches of three and returns their results in input
 * order. Reading a job's Lazy value in the loop starts it, so the three jobs in a batch run
 * together and the next batch starts only after all three finish. The overload with a callback
 * wraps each job through WithActions, so the callback runs after every job and again after every
 * full batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AutomationModule.Helper.ThreadManagement
{
    public static class MultiTasker
    {
        // https://stackoverflow.com/questions/5591284/parallel-loop-with-async-method-calls
        private static IEnumerable<Lazy<Task<T>>> WithActions<T>(
            this IEnumerable<Lazy<Task<T>>> tasks,
            Action actionPerTask)
        {
            // Select is deferred, so each wrapper is built, and its job started, only when
            // Multitask reaches it.
            return tasks.Select(task => new Lazy<Task<T>>(() =>
                DoAction(task, actionPerTask)));
        }

        private static async Task<T> DoAction<T>(Lazy<Task<T>> task,
            Action actionPerTask)
        {
            var result = await task.Value;
            actionPerTask();
            return result;
        }
        public static async Task<List<T>> Multitask<T>(this IEnumerable<Lazy<Task<T>>> input)
        {
            List<Task<T>> taskBatch = new List<Task<T>>();
            List<T> taskResult = new List<T>();
            // For seven jobs, two full batches of three are awaited here and the last job is
            // awaited after the loop.
            foreach (var task in input)
            {
                taskBatch.Add(task.Value);
                if (taskBatch.Count == 3)
                {
                    taskResult.AddRange(await Task.WhenAll(taskBatch));
                    taskBatch.Clear();
                }
            }

            // With empty input or an exact multiple of three, this awaits an empty list and adds
            // nothing.
            taskResult.AddRange(await Task.WhenAll(taskBatch));

            return taskResult;
        }
        public static async Task<List<T>> Multitask<T>(this IEnumerable<Lazy<Task<T>>> input, Action postProcessTask)
        {
            var inputWithActions = input.WithActions(postProcessTask);
            List<Task<T>> taskBatch = new List<Task<T>>();
            List<T> taskResult = new List<T>();
            foreach (var task in inputWithActions)
            {
                taskBatch.Add(task.Value);
                if (taskBatch.Count == 3)
                {
                    var batchResults = await Task.WhenAll(taskBatch);
                    // The final partial batch does not reach this call, so seven jobs give seven
                    // per-job calls and two batch calls.
                    postProcessTask();
                    taskResult.AddRange(batchResults);
                    taskBatch.Clear();
                }
            }

            taskResult.AddRange(await Task.WhenAll(taskBatch));

            return taskResult;
        }
    }
}

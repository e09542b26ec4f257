/*
 * Lets callers stop waiting on a task when a token is canceled, and runs continuations on the
 * caller's synchronization context. It also reads a task's result without knowing its type.
 * Canceling only ends the wait: the wrapped task keeps running and the wrapper no longer observes
 * its outcome.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Base.Utils
{
    public static class TaskExtensions
    {
        public static Task AsCancelable(this Task task, CancellationToken cancellationToken)
        {
            // An already-canceled token yields a canceled task at once, without waiting.
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(cancellationToken);
            }

            // A token that can never be canceled, such as CancellationToken.None, needs no
            // wrapper, so the task itself is returned.
            if (!cancellationToken.CanBeCanceled)
            {
                return task;
            }

            return WaitCancelableAsync(task, cancellationToken);
        }

        private static async Task WaitCancelableAsync(Task task, CancellationToken cancellationToken)
        {
            var cancellationTaskCompletionSource = new TaskCompletionSource<bool>();

            // The registration completes the helper task only on cancellation and is disposed
            // after the wait, so the callback does not outlive this call.
            using (cancellationToken.Register(() => cancellationTaskCompletionSource.TrySetCanceled()))
            {
                await Task.WhenAny(task, cancellationTaskCompletionSource.Task);
                // Cancellation wins; otherwise awaiting the task passes on its exception.
                cancellationToken.ThrowIfCancellationRequested();
                await task;
            }
        }

        public static Task<T> AsCancelable<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled<T>(cancellationToken);
            }

            if (!cancellationToken.CanBeCanceled)
            {
                return task;
            }

            return WaitCancelableAsync(task, cancellationToken);
        }

        private static async Task<T> WaitCancelableAsync<T>(Task<T> task, CancellationToken cancellationToken)
        {
            var cancellationTaskCompletionSource = new TaskCompletionSource<T>();

            using (cancellationToken.Register(() => cancellationTaskCompletionSource.TrySetCanceled()))
            {
                var completedTask = await Task.WhenAny(task, cancellationTaskCompletionSource.Task);
                cancellationToken.ThrowIfCancellationRequested();

                // Reaching here means the token is not canceled, so completedTask is the original
                // task; awaiting it returns its result or rethrows its exception.
                return await completedTask;
            }
        }

        public static void ContinueOnSameContext(this Task task, TaskContinuationOptions options, Action<Task> action)
        {
            // The scheduler is chosen at call time, running the continuation on the current
            // synchronization context when there is one and on the thread pool otherwise.
            var scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Default;
            task.ContinueWith(action, CancellationToken.None, options, scheduler);
        }

        public static object GetResult(this Task task)
        {
            // Task.CompletedTask is matched by reference; other tasks with no Result property also
            // give null, and reading Result on an unfinished task blocks until it completes.
            if (task == Task.CompletedTask)
            {
                return null;
            }

            return task.GetType().GetRuntimeProperty("Result")?.GetValue(task);
        }
    }
}

/*
 * Base for dispatching work to a main thread. Subclasses say whether the current thread is the
 * main one and how to queue an action onto it. Invoke and InvokeAsync run inline when already on
 * the main thread and queue otherwise; Post always queues.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Threading
{
    public abstract class MainThreadDispatcherBase : IMainThreadDispatcher
    {
        protected abstract bool IsMainThread { get; }

        protected abstract void BeginInvoke(Action action);

        public void Invoke(Action action)
        {
            if (IsMainThread)
                action();
            else
                BeginInvoke(action);
        }

        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            // On the main thread an exception from func is thrown straight to the caller instead
            // of being stored in the returned task.
            if (IsMainThread)
                return Task.FromResult(func());

            var taskCompletionSource = new TaskCompletionSource<T>();
            // When queued, the result or exception is carried over to the task, which completes
            // once the main thread has run func.
            BeginInvoke(() =>
            {
                try
                {
                    var result = func();
                    taskCompletionSource.TrySetResult(result);
                }
                catch (Exception ex)
                {
                    taskCompletionSource.TrySetException(ex);
                }
            });

            return taskCompletionSource.Task;
        }

        public void Post(Action action)
        {
            BeginInvoke(action);
        }
    }
}

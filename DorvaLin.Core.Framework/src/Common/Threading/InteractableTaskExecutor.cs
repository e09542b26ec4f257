/*
 * Raises the internal static Yielded event before awaiting a task, so subscribers inside the
 * assembly can act before the caller waits. Being static, the event keeps its subscribers until
 * they unsubscribe.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Threading
{
    public static class InteractableTaskExecutor
    {
        internal static event EventHandler Yielded;
        
        public static void Yield()
        {
            // There is no instance, so the sender is null.
            Yielded?.Invoke(null, EventArgs.Empty);
        }

        public static async Task<T> YieldAndAwaitAsync<T>(Task<T> task)
        {
            Yield();
            return await task;
        }

        public static async Task<T> YieldAndAwaitAsync<T>(TaskCompletionSource<T> taskCompletionSource)
        {
            Yield();
            return await taskCompletionSource.Task;
        }
    }
}

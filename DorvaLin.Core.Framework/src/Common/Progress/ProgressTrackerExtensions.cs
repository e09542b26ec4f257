/*
 * Wraps asynchronous work in Start and Finish on a progress tracker, so the tracker reports busy
 * only while the work is pending. A null tracker is tolerated by each method.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.Framework.Common.Progress
{
    public static class ProgressTrackerExtensions
    {
        public static async Task ExecuteAsync(this IProgressTracker progressTracker, Func<Task> action)
        {
            // The action runs before any check, so a synchronous throw from it propagates without
            // calling Start.
            var task = action();
            // Work that already completed, or a missing tracker, skips Start and Finish, so no
            // pair of progress events fires; awaiting still rethrows any fault.
            if (task.IsCompleted || progressTracker == null)
            {
                await task;
                return;
            }

            progressTracker.Start();
            try
            {
                await task;
            }
            finally
            {
                // Finish sits in finally so a faulted or cancelled task still balances its Start.
                progressTracker.Finish();
            }
        }

        public static async Task<TResult> ExecuteAsync<TResult>(
            this IProgressTracker progressTracker,
            Func<Task<TResult>> action)
        {
            var task = action();
            if (task.IsCompleted || progressTracker == null)
            {
                return await task;
            }

            progressTracker.Start();
            try
            {
                return await task;
            }
            finally
            {
                progressTracker.Finish();
            }
        }

        /// <summary>
        /// Unlike ExecuteAsync, Start is called before the action and remains in effect until the
        /// continuation has run on the dispatcher. Finish is called once on either path: in the
        /// catch when the action fails, or after the continuation.
        /// </summary>
        public static async Task ExecuteAndContinueOnMainThreadAsync(
            this IProgressTracker progressTracker,
            IMainThreadDispatcher mainThreadDispatcher,
            Func<Task> action,
            Action continuation)
        {
            try
            {
                progressTracker?.Start();
                await action();
            }
            catch
            {
                progressTracker?.Finish();
                throw;
            }

            mainThreadDispatcher.Invoke(() =>
            {
                try
                {
                    continuation();
                }
                finally
                {
                    // Finish runs even if the continuation throws, so the tracker does not stay
                    // busy.
                    progressTracker?.Finish();
                }
            });
        }
    }
}

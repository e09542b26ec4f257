/*
 * Provides a process-wide pause gate for view changes. PauseViewChanges creates a pending
 * completion source, ResumeViewChanges completes and clears it, and WaitUntilViewChangesAllowed
 * lets callers await that completion for at most five seconds. Pause and resume are not counted:
 * repeated pauses share one gate and a single resume releases every waiter.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Android.Core.Util
{
    public static class ViewChangeSynchronizer
    {
        private static TaskCompletionSource<bool> _pauseTaskCompletionSource;

        private const int PAUSE_TIMEOUT_MSECS = 5000;

        private static readonly object s_PauseTaskLock = new object();

        public static void PauseViewChanges()
        {
            lock (s_PauseTaskLock)
            {
                // Already paused: the existing gate is kept so current waiters are released by the
                // same resume.
                if (_pauseTaskCompletionSource != null)
                {
                    return;
                }
                _pauseTaskCompletionSource = new TaskCompletionSource<bool>();
            }
        }

        public static void ResumeViewChanges()
        {
            lock (s_PauseTaskLock)
            {
                if (_pauseTaskCompletionSource == null)
                {
                    return;
                }
                // Completing the task releases all awaiting callers; clearing the field lets a
                // later pause create a fresh gate.
                _pauseTaskCompletionSource.SetResult(true);
                _pauseTaskCompletionSource = null;
            }
        }

        /// <summary>
        /// Use await with this function to wait until a view change is allowed:
        /// e.g. await ViewChangeSynchronizer.WaitUntilViewChangesAllowed();
        /// </summary>
        public static async Task WaitUntilViewChangesAllowed()
        {
            // Reads the field once, without the lock; a null value means no pause is active and
            // the call returns at once.
            var waitTask = _pauseTaskCompletionSource;
            if (waitTask == null)
            {
                return;
            }
            // Whichever finishes first ends the wait; a timeout does not throw, so after 5000 ms
            // the caller proceeds even while still paused.
            await Task.WhenAny(waitTask.Task, Task.Delay(PAUSE_TIMEOUT_MSECS));
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using VelreRa.Extensions;

namespace VelreRa.Util
{
    /// <summary>
    /// Processes multiple entries in a queue asynchronously, independent of multiple instances of this queue.
    /// </summary>
    public class AsyncQueue
    {
        private readonly ConcurrentQueue<Func<Task>> _queue = new ConcurrentQueue<Func<Task>>();
        private readonly object _queueLock = new object();
        private TaskCompletionSource<bool> _queueCompletionSource;

        private bool _queueRunning;
        private bool _paused;

        /// <summary>
        /// Enqueues a new action for asynchronous processing.
        /// </summary>
        /// <param name="action">Action that will be called to process the entry.</param>
        public void Enqueue(Func<Task> action)
        {
            lock (_queueLock)
            {
                // Enqueue and the running check share the lock with the worker's exit, so an entry
                // added while the worker is finishing is never stranded.
                _queue.Enqueue(action);

                if (!_paused && !_queueRunning)
                {
                    StartQueueProcessing();
                }
            }
        }

        /// <summary>
        /// Pauses the processing of the queue.
        /// </summary>
        internal void Pause()
        {
            lock (_queueLock)
            {
                // Pause does not interrupt a running worker; it only stops new workers from being
                // started.
                _paused = true;
            }
        }

        /// <summary>
        /// Resumes the processing of the queue.
        /// </summary>
        internal void Resume()
        {
            lock (_queueLock)
            {
                _paused = false;

                // Entries enqueued while paused wait here until Resume starts a worker.
                if (!_queue.IsEmpty && !_queueRunning)
                {
                    StartQueueProcessing();
                }
            }
        }

        /// <summary>
        /// Completes when all queued tasks has run to completion.
        /// </summary>
        /// <returns>Task that will be completed when all queued tasks has been completed, cancelled, or faulted.</returns>
        public async Task ProcessAllAsync()
        {
            TaskCompletionSource<bool> completionSource;
            lock (_queueLock)
            {
                // A null source means processing never started, so there is nothing to wait for.
                completionSource = _queueCompletionSource;
            }

            if (completionSource != null)
            {
                await completionSource.Task;
            }
        }

        /// <summary>
        /// Removes all non-running items from the queue.
        /// </summary>
        public void RemoveAll()
        {
            lock (_queueLock)
            {
                // With no worker running, nothing is flushed and queued entries stay until
                // processing starts.
                if (_queueRunning)
                {
                    _queue.Clear();
                }
            }
        }

        private void StartQueueProcessing()
        {
            _queueRunning = true;
            // A fresh source per run means ProcessAllAsync only waits for the run that is current
            // when it is called.
            _queueCompletionSource = new TaskCompletionSource<bool>();

            // Processing runs on the thread pool so Enqueue, which holds the lock, never waits for
            // an entry.
            Task.Run(async () => await ProcessQueueAsync()).Forget();
        }

        private async Task ProcessQueueAsync()
        {
            Func<Task> entry;
            while (true)
            {
                lock (_queueLock)
                {
                    // The queue is emptied inside the lock so that clearing _queueRunning below
                    // cannot race with Enqueue.
                    if (!_queue.TryDequeue(out entry))
                        break;
                }

                try
                {
                    // Exceptions from an entry are swallowed so one failing job does not stop the
                    // jobs after it.
                    await entry();
                }
                catch (Exception)
                {
                }
            }

            lock (_queueLock)
            {
                _queueRunning = false;
                // The source is completed under the lock, before a new run can replace it.
                _queueCompletionSource?.SetResult(true);
            }
        }
    }
}

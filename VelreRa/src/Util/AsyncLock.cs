using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Util
{
    /// <summary>
    /// Async version of <see cref="Monitor"/> object.
    /// </summary>
    public class AsyncLock
    {
        /// <summary>
        /// Initial count 1 makes this a mutual exclusion lock; it is not reentrant, so a holder
        /// that calls Lock again waits forever.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Locks the Monitor.
        /// </summary>
        /// <returns>A task that can be awaited until the lock is acquired.</returns>
        public async Task Lock()
        {
            await _semaphore.WaitAsync();
        }

        /// <summary>
        /// Tries to acquire a lock without blocking.
        /// </summary>
        /// <returns>A task that can be awaited true if the lock could be acquired, otherwise false.</returns>
        public async Task<bool> TryLock()
        {
            // A zero timeout returns at once with false when the lock is held, so the caller must
            // Release only after a true result.
            return await _semaphore.WaitAsync(0);
        }

        /// <summary>
        /// Releases the acquired lock.
        /// </summary>
        public void Release()
        {
            // Each successful Lock or TryLock needs exactly one Release; an extra Release raises
            // the count above 1 and lets two holders in.
            _semaphore.Release();
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Util
{
    /// <summary>
    /// Async version of the <see cref="Timer"/> class.
    /// </summary>
    public sealed class AsyncTimer : IAsyncTimer, ITimer
    {
        private readonly SemaphoreSlim _timerLock = new SemaphoreSlim(1);
        private CancellationTokenSource _cancellationTokenSource;

        #region ITimer Implementation

        /// <summary>
        /// Gets or sets the interval between timer actions.
        /// </summary>
        public int TimerInterval { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the timer action is repeated.
        /// Repetition starts after timer action is complete.
        /// </summary>
        public bool Repeated { get; set; }

        /// <summary>
        /// Event called when timer is ticked.
        /// </summary>
        public event Func<Task> TimerAction;

        #endregion

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start()
        {
            // A count of 0 with a live source means a loop is running, so a second Start is
            // ignored.
            if (_timerLock.CurrentCount <= 0 && _cancellationTokenSource != null)
            {
                return;
            }

            _cancellationTokenSource = new CancellationTokenSource();
            // The loop runs on the thread pool, so Start returns before the first interval passes.
            Task.Run(RunTimer);
        }

        /// <summary>
        /// Stops the timer. 
        /// </summary>
        public void Stop()
        {
            _cancellationTokenSource?.Cancel();
            // Clearing the source also ends the loop at its next condition check after the action
            // returns.
            _cancellationTokenSource = null;
        }

        private async Task RunTimer()
        {
            // The semaphore allows only one loop at a time; RunTimer waits here if a previous loop
            // has not yet released it.
            await _timerLock.WaitAsync();
            try
            {
                await TimerLoop();
            }
            finally
            {
                _timerLock.Release();
            }
        }

        private async Task TimerLoop()
        {
            // The loop ends when the handler is removed, the interval is not positive, or the
            // source it started with has been cleared or replaced.
            var source = _cancellationTokenSource;
            while (TimerAction != null && TimerInterval > 0 && source != null && _cancellationTokenSource == source)
            {
                try
                {
                    await Task.Delay(TimerInterval, source.Token);
                }
                catch (Exception e) when (e is TaskCanceledException || e is OperationCanceledException)
                {
                    break;
                }

                // A null result from a handler is accepted, and then there is nothing to await.
                var task = TimerAction?.Invoke();
                if (task != null)
                    await task;

                // The next delay starts only after the action completes, so an interval of 1000 ms
                // with a 300 ms action gives ticks about 1300 ms apart.
                if (!Repeated)
                    break;
            }
        }
    }
}

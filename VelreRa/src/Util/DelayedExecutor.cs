/*
 * Delays an async action and restarts the wait on each new request, so a burst of ExecuteDelayed
 * calls within the delay leads to a single run. Each request stops the previous timer, cancels the
 * previous token source, makes a new source and builds a one-shot timer from the factory. When the
 * timer fires, the action starts with the token of the newest source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;

namespace VelreRa.Util
{
    public class DelayedExecutor : IDelayedExecutor
    {
        private readonly ITimerFactory _timerFactory;
        private readonly Func<CancellationToken, Task> _action;
        private readonly int _delayMilliseconds;

        private ITimer _timer;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Before the first ExecuteDelayed no source exists, so this falls back to
        /// CancellationToken.None.
        /// </summary>
        private CancellationToken CancellationToken => _cancellationTokenSource?.Token ?? CancellationToken.None;

        public DelayedExecutor(ITimerFactory timerFactory, Func<CancellationToken, Task> action, int delayMilliseconds)
        {
            _timerFactory = timerFactory;
            _action = action;
            _delayMilliseconds = delayMilliseconds;
        }

        public void ExecuteDelayed()
        {
            Cancel();
            _timer?.Stop();
            _cancellationTokenSource = new CancellationTokenSource();

            _timer = _timerFactory.CreateTimer(ExecuteAction, _delayMilliseconds, false);
            _timer.Start();
        }

        public void Cancel()
        {
            _timer?.Stop();
            _cancellationTokenSource?.Cancel();
        }

        private void ExecuteAction()
        {
            ExecuteActionAsync().Forget();
        }

        private async Task ExecuteActionAsync()
        {
            try
            {
                // A later ExecuteDelayed or Cancel cancels this token. A TaskCanceledException
                // from the action is ignored, and any other exception faults the returned task.
                await _action(CancellationToken);
            }
            catch (TaskCanceledException)
            {

            }
        }
    }
}

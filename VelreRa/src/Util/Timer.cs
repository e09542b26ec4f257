/*
 * Runs an action after a delay, once or repeatedly, from a loop on the thread pool. Each tick is
 * posted to the synchronization context captured when the timer was built. Stop cancels the shared
 * token source, which ends the current wait and the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Util
{
    public class Timer : ITimer
    {
        private readonly Action _timerAction;
        private readonly int _tickIntervalInMilliSec;
        private readonly bool _repeated;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly SynchronizationContext _synchronizationContext;

        public Timer(Action timerAction, int tickIntervalInMilliSec, bool repeated)
        {
            _timerAction = timerAction;
            _tickIntervalInMilliSec = tickIntervalInMilliSec;
            _repeated = repeated;

            _cancellationTokenSource = new CancellationTokenSource();
            _synchronizationContext = SynchronizationContext.Current;
            // Without a current context, a plain SynchronizationContext is created and installed
            // on the constructing thread; its Post queues work to the thread pool.
            if (_synchronizationContext == null)
            {
                _synchronizationContext = new SynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(_synchronizationContext);
            }

        }

        public void Start()
        {
            Task.Run(() => TimerLoop());
        }

        private void TimerLoop()
        {
            do
            {
                var delayTask = Task.Delay(_tickIntervalInMilliSec, _cancellationTokenSource.Token);
                // WaitAny blocks this pool thread until the delay ends and does not throw when the
                // delay is canceled, so the status check below decides.
                Task.WaitAny(delayTask);
                if (delayTask.Status == TaskStatus.Canceled)
                {
                    break;
                }

                RunTimerAction();
            } while (_repeated);
        }

        public void Stop()
        {
            // The source is created once and never replaced, so after Stop a later Start finds the
            // token canceled and exits without running the action.
            _cancellationTokenSource.Cancel();
        }

        private void RunTimerAction()
        {
            // Posting does not wait for the action, so repeated ticks stay one interval apart
            // however long the action runs.
            _synchronizationContext.Post(state => _timerAction(), null);
        }
    }
}

/*
 * Hands out DelayedExecutor instances that share the one ITimerFactory given at construction, so
 * callers supply only the action and its delay in milliseconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Util
{
    public class DelayedExecutorFactory : IDelayedExecutorFactory
    {
        private readonly ITimerFactory _timerFactory;

        public DelayedExecutorFactory(ITimerFactory timerFactory)
        {
            _timerFactory = timerFactory;
        }

        public IDelayedExecutor CreateDelayedExecutor(Func<CancellationToken, Task> action, int delayMilliseconds)
        {
            return new DelayedExecutor(_timerFactory, action, delayMilliseconds);
        }
    }
}

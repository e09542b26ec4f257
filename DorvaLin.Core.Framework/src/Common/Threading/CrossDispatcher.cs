/*
 * Async timing helpers: delaying, running work on the thread pool, starting work without awaiting
 * it, and running work only when an interval has passed. The current time for the interval check
 * comes from the injected time provider.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;

namespace DorvaLin.Core.Framework.Common.Threading
{
    public class CrossDispatcher : ICrossDispatcher
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public CrossDispatcher(IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }
        
        public async Task DelayAsync(TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(delay, cancellationToken);
        }

        public async Task<bool> ExecuteIfIntervalPassedAsync(Func<Task> func, DateTime? lastExecuteTime, TimeSpan interval)
        {
            // With no last time the work always runs. With last 10:00:00 and a 5-second interval,
            // a time of 10:00:03 returns false, while 10:00:05 runs the work.
            if (lastExecuteTime.HasValue)
            {
                var now = _dateTimeInfoProvider.Now;
                if (now.Subtract(lastExecuteTime.Value) < interval)
                    return false;
            }

            // A null func, or one returning a null task, still counts as executed and returns
            // true.
            var task = func?.Invoke();
            if (task != null)
                await task;
            return true;
        }

        public void ExecuteAndForget(Func<Task> task)
        {
            task?.Invoke()?.Forget();
        }

        public async Task ExecuteInNewTaskAsync(Func<Task> func)
        {
            await Task.Run(func);
        }
    }
}

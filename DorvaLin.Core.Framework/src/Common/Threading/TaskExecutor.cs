/*
 * Default ITaskExecutor: it wraps Task.Delay, gates a function on time read from the injected
 * date-time provider, and starts tasks without awaiting them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;

namespace DorvaLin.Core.Framework.Common.Threading {
    public class TaskExecutor : ITaskExecutor {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public TaskExecutor(IDateTimeInfoProvider dateTimeInfoProvider) {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        public async Task DelayAsync(TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken)) {
            await Task.Delay(delay, cancellationToken);
        }

        /// <summary>
        /// Skips func and returns false only when a previous time is given and less than interval
        /// has passed. With last 10:00 and a 5-minute interval, 10:04 skips and 10:05 runs. A null
        /// func or task still returns true.
        /// </summary>
        public async Task<bool> ExecuteIfIntervalPassedAsync(Func<Task> func, DateTime? lastExecuteTime,
            TimeSpan interval) {
            if (lastExecuteTime != null) {
                if (_dateTimeInfoProvider.Now.Subtract(lastExecuteTime.Value) < interval) {
                    // Do not execute while not yet passed interval
                    return false;
                }
            }

            var asyncResult = func?.Invoke();
            if (asyncResult != null) {
                await asyncResult;
            }

            return true;
        }

        public void Forget(Func<Task> task) {
            // The func runs synchronously, and its task is passed unawaited to the Forget
            // extension; a null func or task does nothing.
            task?.Invoke()?.Forget();
        }
    }
}

/*
 * Contract for awaiting a delay, running a function only after an interval has passed since a
 * given time, and starting a task without awaiting it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Threading {
    public interface ITaskExecutor {
        Task DelayAsync(TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> ExecuteIfIntervalPassedAsync(Func<Task> func, DateTime? lastExecuteTime, TimeSpan interval);
        
        void Forget(Func<Task> func);
    }
}

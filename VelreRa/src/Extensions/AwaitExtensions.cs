using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Extensions
{
    public static class AwaitExtensions
    {
        /// <summary>
        /// Awaiting the result continues on a thread pool thread. Already off the main thread (no
        /// synchronization context, default scheduler) it continues at once on the same thread.
        /// </summary>
        public static SwitchOffMainThreadAwaitable SwitchOffMainThreadAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return new SwitchOffMainThreadAwaitable(cancellationToken);
        }

        public struct SwitchOffMainThreadAwaitable : INotifyCompletion
        {
            private readonly CancellationToken _cancellationToken;

            internal SwitchOffMainThreadAwaitable(CancellationToken cancellationToken)
            {
                _cancellationToken = cancellationToken;
            }

            public SwitchOffMainThreadAwaitable GetAwaiter()
            {
                return this;
            }

            public bool IsCompleted => SynchronizationContext.Current == null && TaskScheduler.Current == TaskScheduler.Default;

            public void OnCompleted(Action continuation)
            {
                Task.Run(continuation);
            }

            public void GetResult()
            {
                _cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }
}

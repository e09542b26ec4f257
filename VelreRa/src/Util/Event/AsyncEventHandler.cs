/*
 * Pairs one async callback with a fresh identity token. When invoked, a callback that returns null
 * instead of a Task counts as finished and is not awaited.
 */
using System;
using System.Threading.Tasks;

namespace VelreRa.Util.Event
{
    public class AsyncEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        public AsyncEventToken Token { get; } = new AsyncEventToken();

        private readonly Func<TEventArgs, Task> _taskFunc;

        public AsyncEventHandler(Func<TEventArgs, Task> taskFunc)
        {
            _taskFunc = taskFunc;
        }

        internal async Task Invoke(TEventArgs eventArgs)
        {
            var task = _taskFunc(eventArgs);
            if (task != null)
            {
                await task;
            }
        }
    }
}

using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Executable
{
    /// <summary>
    /// Command that runs an asynchronous function; Execute starts it without waiting, ExecuteAsync
    /// lets the caller wait for it.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private DateTime? _lastExecutionTime;

        /// <summary>
        /// With a positive value, an execution starting sooner than this many milliseconds after
        /// the last one is dropped (set by callers whose handler disallows repeated execution).
        /// </summary>
        public int RepeatedExecutionDelayMSecs { get; set; }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            if (!CanExecute(parameter) || _execute == null)
            {
                return Task.CompletedTask;
            }

            if (RepeatedExecutionDelayMSecs > 0)
            {
                var now = DateTime.UtcNow;
                if (_lastExecutionTime.HasValue && now - _lastExecutionTime.Value < TimeSpan.FromMilliseconds(RepeatedExecutionDelayMSecs))
                {
                    return Task.CompletedTask;
                }
                _lastExecutionTime = now;
            }

            return _execute();
        }
    }

    /// <summary>
    /// Command that runs an asynchronous function with a typed parameter.
    /// </summary>
    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;
        private DateTime? _lastExecutionTime;

        /// <summary>
        /// With a positive value, an execution starting sooner than this many milliseconds after
        /// the last one is dropped (list item taps, action buttons).
        /// </summary>
        public int RepeatedExecutionDelayMSecs { get; set; }

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Convert(parameter));
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(Convert(parameter));
        }

        public async void Execute(T parameter)
        {
            await ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            return ExecuteAsync(Convert(parameter));
        }

        public Task ExecuteAsync(T parameter)
        {
            if ((_canExecute != null && !_canExecute(parameter)) || _execute == null)
            {
                return Task.CompletedTask;
            }

            if (RepeatedExecutionDelayMSecs > 0)
            {
                var now = DateTime.UtcNow;
                if (_lastExecutionTime.HasValue && now - _lastExecutionTime.Value < TimeSpan.FromMilliseconds(RepeatedExecutionDelayMSecs))
                {
                    return Task.CompletedTask;
                }
                _lastExecutionTime = now;
            }

            return _execute(parameter);
        }

        private static T Convert(object parameter)
        {
            return parameter is T value ? value : default(T);
        }
    }
}

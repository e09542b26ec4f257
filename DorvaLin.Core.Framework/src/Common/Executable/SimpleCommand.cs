using System;

namespace DorvaLin.Core.Framework.Common.Executable
{
    /// <summary>
    /// Command that runs an action; the optional predicate decides CanExecute.
    /// </summary>
    public class SimpleCommand : System.Windows.Input.ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public SimpleCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute?.Invoke();
            }
        }
    }

    /// <summary>
    /// Command that runs an action with a typed parameter; the optional predicate decides CanExecute.
    /// </summary>
    public class SimpleCommand<T> : ICommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        private DateTime? _lastExecutionTime;

        /// <summary>
        /// With a positive value, an execution starting sooner than this many milliseconds after
        /// the last one is dropped (list item taps).
        /// </summary>
        public int RepeatedExecutionDelayMSecs { get; set; }

        public SimpleCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Convert(parameter));
        }

        public void Execute(T parameter)
        {
            if (_canExecute == null || _canExecute(parameter))
            {
                if (RepeatedExecutionDelayMSecs > 0)
                {
                    var now = DateTime.UtcNow;
                    if (_lastExecutionTime.HasValue && now - _lastExecutionTime.Value < TimeSpan.FromMilliseconds(RepeatedExecutionDelayMSecs))
                    {
                        return;
                    }
                    _lastExecutionTime = now;
                }

                _execute?.Invoke(parameter);
            }
        }

        public void Execute(object parameter)
        {
            Execute(Convert(parameter));
        }

        private static T Convert(object parameter)
        {
            return parameter is T value ? value : default(T);
        }
    }
}

/*
 * Pairs a display label with an inner command and passes CanExecute, Execute and the
 * CanExecuteChanged subscriptions on to it.
 */
using System;
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Common.Executable
{
    /// <summary>
    /// A command with the label its button shows; executing it runs the wrapped command.
    /// </summary>
    public class LabeledCommand : ICommand
    {
        public LabeledCommand(string label, ICommand command)
        {
            Label = label;
            Command = command;
        }

        public string Label { get; }

        public ICommand Command { get; }

        /// <summary>
        /// Handlers are attached straight to the inner command's event, so notifications arrive
        /// with the inner command as sender; with no inner command they are dropped.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (Command != null)
                {
                    Command.CanExecuteChanged += value;
                }
            }
            remove
            {
                if (Command != null)
                {
                    Command.CanExecuteChanged -= value;
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            // With no inner command this reports false, so a bound button stays disabled, and
            // Execute does nothing.
            return Command?.CanExecute(parameter) ?? false;
        }

        public void Execute(object parameter)
        {
            Command?.Execute(parameter);
        }
    }
}

/*
 * Backs the navigation bar's home button. It is executable only while the window reports it can go
 * home, and executing runs the window's home command and returns an already completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Layout.NavigationBar.Commands
{
    /// <summary>
    /// Handles the "home" button in the window's navigation bar.
    /// </summary>
    class NavigateToHomeCommandHandler : NavigationBarCommandHandlerBase
    {
        private readonly IManageableWindow _window;

        public override string IconName => "navbar_home";

        /// <summary>
        /// Sets a 500 millisecond delay for repeated execution of this handler.
        /// </summary>
        public override int RepeatedExecutionDelayMSecs => 500;

        public NavigateToHomeCommandHandler(IManageableWindow window)
        {
            _window = window;
        }

        public override CommandCanExecuteState CanExecute()
        {
            if (!_window.CanNavigateToHome)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // This is re-checked on execution, so a stale Executable state yields Failure instead
            // of running the home command.
            if (!_window.CanNavigateToHome)
            {
                return Task.FromResult(CommandResult.Failure);
            }

            _window.NavigateHomeCommand.Execute(null);

            return Task.FromResult(CommandResult.Success);
        }
    }
}

/*
 * Backs the navigation bar's back button with the window's back navigation. CanExecute reports
 * whether the window can go back, and ExecuteAsync runs the window's back command synchronously
 * and returns an already completed task. Repeated execution is allowed.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Layout.NavigationBar.Commands
{
    /// <summary>
    /// Handles the display of the "back" button in the window's navigation bar and the back navigation via the hardware back-button.
    /// </summary>
    class NavigateBackCommandHandler : NavigationBarCommandHandlerBase
    {
        private readonly IWindow _window;

        public override string IconName => "navbar_back";

        public override bool AllowRepeatedExecution => true;

        public NavigateBackCommandHandler(IManageableWindow window)
        {
            _window = window;
        }

        public override CommandCanExecuteState CanExecute()
        {
            if (!_window.CanNavigateBack)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            return CommandCanExecuteState.Executable;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // This is checked again at execution time because the window's history may have
            // changed since CanExecute was last asked. In that case nothing runs and Failure is
            // returned.
            if (!_window.CanNavigateBack)
            {
                return Task.FromResult(CommandResult.Failure);
            }
            _window.NavigateBackCommand.Execute(null);

            return Task.FromResult(CommandResult.Success);
        }
    }
}

/*
 * Navigates the window back one step. The command is executable only while the window reports that
 * it can navigate back. Repeated execution is allowed, with a delay of 500 ms between runs.
 */
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [Framework.Command.HandlerForCommand("dorvalin.internal.NavigateBack")]
    public class NavigateBackCommandHandler : CommandHandler
    {
        private readonly IWindowManager _windowManager;

        public override int RepeatedExecutionDelayMSecs => 500;

        public NavigateBackCommandHandler(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        public override bool AllowRepeatedExecution => true;

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return _windowManager.Window.CanNavigateBack;
        }

        protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Execute checks the condition again and does nothing if the window can no longer
            // navigate back by the time it runs. The window's command is called with a null
            // parameter.
            if (IsExecutable(sourceForm, sourceWidget))
            {
                _windowManager.Window.NavigateBackCommand.Execute(null);
            }
        }
    }
}

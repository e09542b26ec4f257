/*
 * Navigates the window to its home view, only while the window reports that this is possible. A
 * repeat delay of 500 ms is set, while AllowRepeatedExecution keeps the base class default.
 */
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [Framework.Command.HandlerForCommand("dorvalin.internal.NavigateToHome")]
    public class NavigateToHomeCommandHandler : CommandHandler
    {
        private readonly IWindowManager _windowManager;

        public override int RepeatedExecutionDelayMSecs => 500;

        public NavigateToHomeCommandHandler(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return _windowManager.Window.CanNavigateToHome;
        }

        protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // The condition is checked again at execution, so nothing happens if navigating home
            // has become unavailable; the window command receives a null parameter.
            if (IsExecutable(sourceForm, sourceWidget))
            {
                _windowManager.Window.NavigateHomeCommand.Execute(null);
            }
        }
    }
}

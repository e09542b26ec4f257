using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Opens the window's overflow menu. It has no executability rule of its own.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.ShowOverflow")]
    public class ShowOverflowMenuCommandHandler : CommandHandler
    {
        private readonly IWindowManager _windowManager;

        public ShowOverflowMenuCommandHandler(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Acts on the current window, not on the source form or widget.
            _windowManager.Window.ShowOverflowMenu();
        }
    }
}

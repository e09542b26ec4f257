using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Closes the company assignment form with a skip result, so the caller can tell a skip from a
    /// chosen company.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.skip_selection")]
    public class SkipSelectionCommandHandler : CommandHandler
    {
        private readonly IMainThreadDispatcher _dispatcher;

        public SkipSelectionCommandHandler(IMainThreadDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // The dismissal is dispatched to the main thread and not awaited, so Execute returns
            // before the form has closed.
            _dispatcher.Invoke(() =>
            {
                sourceForm.DismissAsync(VCardCompanyAssignmentModalFormResult.CreateForSkip());
            });
        }
    }
}

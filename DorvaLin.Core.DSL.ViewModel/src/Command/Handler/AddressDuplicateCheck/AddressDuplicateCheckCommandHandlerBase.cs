/*
 * Lets a command close a modal duplicate-check form. The command is offered only while the source
 * form can be dismissed, and running it dismisses that form with the result type each subclass
 * supplies.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.AddressDuplicateCheck
{
    public abstract class AddressDuplicateCheckCommandHandlerBase : CommandHandler
    {
        public override CommandCanExecuteState CanExecute()
        {
            // A missing source form counts as not dismissable, so the command is unavailable
            // instead of throwing.
            if (!(ExecutionContext.SourceForm?.IsDismissable ?? false))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, Framework.Widget.WidgetViewModel sourceWidget)
        {
            // The check runs again at execution time, and the call does nothing if the form cannot
            // be dismissed. It dismisses ExecutionContext.SourceForm, not the sourceForm argument.
            if (CanExecute() == CommandCanExecuteState.Executable)
            {
                await ExecutionContext.SourceForm.DismissAsync(new ModalFormResult(Result));
            }
        }

        protected abstract ModalFormResultType Result { get; }
    }
}

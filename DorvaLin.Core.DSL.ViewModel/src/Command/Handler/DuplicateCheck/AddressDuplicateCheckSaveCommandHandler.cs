/*
 * Dismisses the source form with a positive result. The command is enabled only when a source form
 * exists and reports itself dismissable, and a missing form counts as not dismissable through the
 * null-coalescing default of false. ExecuteAsync repeats the CanExecute check and returns Failure
 * without dismissing if it does not pass.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DuplicateCheck
{
    [HandlerForCommand("dorvalin.internal.save_address_duplicate")]
    public class AddressDuplicateCheckSaveCommandHandler : CommandHandler
    {
        public override CommandCanExecuteState CanExecute()
        {
            if (!(ExecutionContext.SourceForm?.IsDismissable ?? false))
            {
                return CommandCanExecuteState.NotExecutable;
            }
            else
            {
                return CommandCanExecuteState.Executable;
            }
        }

        public async override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                return CommandResult.Failure;
            }

            // Success is returned only after the dismissal has been awaited.
            await ExecutionContext.SourceForm.DismissAsync(ModalFormResultType.Positive);
            return CommandResult.Success;
        }
    }
}

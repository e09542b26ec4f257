using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.DuplicateCheck
{
    /// <summary>
    /// The command handler which can be used to already dismiss duplicate check as saved (because after that all validation will be complete and the form will dismiss).
    /// </summary>
    [HandlerForCommand("dorvalin.internal.save_address_duplicate")]
    public class AddressDuplicateCheckSaveCommandHandler : CommandHandler
    {
        #region CommandHandler implementation

        /// <inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            // A missing source form is treated the same as a form that cannot be dismissed, so the
            // command is disabled in both cases.
            if (!(ExecutionContext.SourceForm?.IsDismissable ?? false))
            {
                return CommandCanExecuteState.NotExecutable;
            }
            return CommandCanExecuteState.Executable;
        }

        /// <inheritdoc />
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // CanExecute is checked again here because the command may be run directly, and the
            // form could have become non-dismissable since the last check.
            if (CanExecute() == Framework.Command.CommandCanExecuteState.Executable)
            {
                // The form is dismissed with the Saved result, so the caller treats it as saved
                // and no separate save step runs here.
                await ExecutionContext.SourceForm.DismissAsync(ModalFormResultType.Positive);
                return CommandResult.Success;
            }
            return CommandResult.Failure;
        }

        #endregion
    }
}

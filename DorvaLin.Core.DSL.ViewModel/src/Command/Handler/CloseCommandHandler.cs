/*
 * Closes the form the command came from with a positive result, but only when that form can be
 * dismissed. ExecuteAsync repeats the CanExecute check, so a call made without a dismissable form
 * returns Failure instead of dismissing.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand("dorvalin.internal.Close")]
	public class CloseCommandHandler : CommandHandler
	{
		public override CommandCanExecuteState CanExecute()
		{
			// A missing source form counts as not dismissable, which keeps the command disabled.
			bool isDismissable = ExecutionContext.SourceForm?.IsDismissable ?? false;
			return isDismissable ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (CanExecute() != CommandCanExecuteState.Executable)
			{
				return CommandResult.Failure;
			}

			// The dismissal is awaited, so Success is reported only after it completes.
			await ExecutionContext.SourceForm.DismissAsync(ModalFormResultType.Positive);

			return CommandResult.Success;
		}
	}
}

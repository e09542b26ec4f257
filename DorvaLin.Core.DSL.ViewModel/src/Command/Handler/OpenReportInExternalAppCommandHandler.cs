/*
 * Opens the report shown in the source form in an external application, and serves three command
 * ids. Both CanExecute and ExecuteAsync require the form's root widget to be a report viewer whose
 * CanOpenExternally is true. ExecuteAsync awaits the viewer's OpenExternallyAsync and returns
 * Success once it completes.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand(DefaultDefinitionIds.Commands.Report.OpenInPopUp)]
    [HandlerForCommand(DefaultDefinitionIds.Commands.Report.OpenInPopUpBase)]
    [HandlerForCommand("dorvalin.internal.open_report_in_external")]
    public class OpenReportInExternalAppCommandHandler: CommandHandler
    {
        /// <inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            if (!TryGetReportViewer(out var reportViewerViewModel) || !reportViewerViewModel.CanOpenExternally)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        /// <inheritdoc />
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // CanOpenExternally is read again at execution time, so a viewer that changed since
            // CanExecute yields Failure.
            if (!TryGetReportViewer(out var reportViewerViewModel) || !reportViewerViewModel.CanOpenExternally)
            {
                return CommandResult.Failure;
            }

            // The cancellation token is not passed on, and any exception from the viewer
            // propagates to the caller.
            await reportViewerViewModel.OpenExternallyAsync().ConfigureAwait(false);
            return CommandResult.Success;
        }

        /// <summary>
        /// Try to get report viewer from source form
        /// </summary>
        private bool TryGetReportViewer(out IReportViewerViewModel reportViewerViewModel)
        {
            // The null-conditional chain makes a missing context, a missing form, or a non-report
            // root widget all produce null and false.
            reportViewerViewModel = ExecutionContext?.SourceForm?.RootWidget as IReportViewerViewModel;

            return reportViewerViewModel != null;
        }
    }
}

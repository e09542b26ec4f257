/*
 * Two command handlers that close a modal company-assignment form and hand a result object back
 * through ModalFormResult. One returns a result for creating a new company, named after the text
 * typed into the form's search field. The other returns a result that skips the company
 * assignment. Both post the dismissal to the main thread through the injected dispatcher and
 * report success at once, without waiting for the form to close.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.BusinessCard
{
    [HandlerForCommand("dorvalin.internal.business_card_new_company")]
    public class BusinessCardCompanyAssignmentNewCompanyCommandHandler : CommandHandler
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;


        public BusinessCardCompanyAssignmentNewCompanyCommandHandler(IMainThreadDispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // The company name is read here, before dispatching, so the lambda captures a plain
            // string. A missing form, a missing search field or a null search term each fall back
            // to an empty string. For example, a search term of "Acme" yields a new-company result
            // named "Acme".
            var commandTarget = ExecutionContext.SourceForm;
            var searchField = commandTarget?.FindWidgetByType<SearchFieldViewModel>();
            var companyName = searchField?.SearchTerm ?? string.Empty;

            // Dismissal runs on the main thread through the dispatcher, and the task returned by
            // DismissAsync is not awaited.
            _mainThreadDispatcher.Invoke(() =>
            {
                ExecutionContext.SourceForm.DismissAsync(
                    ModalFormResult.CreateWithResultObject(
                        BusinessCardCompanyAssignmentResult.CreateForNewCompany(companyName)));
            });

            // Success is returned immediately, whether or not the dismissal has finished.
            return Task.FromResult(CommandResult.Success);
        }
    }

    [HandlerForCommand("dorvalin.internal.business_card_skip_company_assignment")]
    public class BusinessCardCompanyAssignmentSkipCommandHandler : CommandHandler
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        public BusinessCardCompanyAssignmentSkipCommandHandler(IMainThreadDispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            _mainThreadDispatcher.Invoke(() =>
            {
                // Unlike the new-company handler, a missing source form is tolerated here, and
                // then nothing is dismissed.
                ExecutionContext.SourceForm?.DismissAsync(
                    ModalFormResult.CreateWithResultObject(
                        BusinessCardCompanyAssignmentResult.CreateForSkipCompanyAssignment()));
            });

            return Task.FromResult(CommandResult.Success);
        }
    }
}

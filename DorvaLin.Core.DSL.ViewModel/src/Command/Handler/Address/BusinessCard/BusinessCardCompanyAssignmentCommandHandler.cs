using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    /// <summary>
    /// Closes the business-card company picker with a result asking for a new company, named after
    /// the current search term.
    /// </summary>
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
            var formViewModel = ExecutionContext.SourceForm;
            var searchFieldViewModel = formViewModel?.FindWidgetByType<SearchFieldViewModel>();
            // An empty string is used when there is no form, search field or term, so the result
            // never holds a null name.
            var companyName = searchFieldViewModel?.SearchTerm ?? string.Empty;
            // Dismissing a form is UI work, so it is sent to the main thread. The returned task is
            // not awaited, and Success is returned before the form closes.
            _mainThreadDispatcher.Invoke(() =>
            {
                // SourceForm is used here without a null check, unlike the lookup above it.
                ExecutionContext.SourceForm.DismissAsync(
                    ModalFormResult.CreateWithResultObject(
                        BusinessCardCompanyAssignmentResult.CreateForNewCompany(companyName),
                        ModalFormResultType.Positive));
            });

            return Task.FromResult(CommandResult.Success);
        }
    }

    /// <summary>
    /// Closes the company picker with a result that skips assigning a company. It still uses
    /// ModalFormResultType.Positive, so the caller tells the two cases apart by the result object.
    /// </summary>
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
                ExecutionContext.SourceForm?.DismissAsync(
                    ModalFormResult.CreateWithResultObject(
                        BusinessCardCompanyAssignmentResult.CreateForSkipCompanyAssignment(),
                        ModalFormResultType.Positive));
            });

            return Task.FromResult(CommandResult.Success);
        }
    }
}

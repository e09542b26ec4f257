/*
 * Closes a vCard company assignment form with a result that asks for a new company based on the
 * current search term.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.DSL.ViewModel.Widget.SearchField;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("dorvalin.internal.new_company_for_vcard_import")]
    public class NewCompanyForVcardImportCommandHandler : CommandHandler
    {
        private readonly IMainThreadDispatcher _dispatcher;

        public NewCompanyForVcardImportCommandHandler(IMainThreadDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // The search field is looked up on the form that raised the command. Its term is read
            // inside the dispatched action, so the value at dismissal time is the one used.
            var searchFieldViewModel = sourceForm.FindWidgetByType<SearchFieldViewModel>();

            _dispatcher.Invoke(() =>
            {
                sourceForm.DismissAsync(VCardCompanyAssignmentModalFormResult.CreateForNewCompany(searchFieldViewModel.SearchTerm));
            });
        }
    }
}

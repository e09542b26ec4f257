/*
 * Narrows the inherited edit command so that it is offered only when the source form's definition
 * declares an edit state, and otherwise defers entirely to the base edit handler. The same handler
 * is registered for four command ids, and the constructor simply passes every service on to the
 * base class.
 */
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Base.Availability;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Switches to edit form.
    /// </summary>
    /// <remarks>This is only context-sensitive extension of <see cref="EditCommandHandler"/>.</remarks>
    [HandlerForCommand("smartdesign.base.edit")]
    [HandlerForCommand("smartdesign.receipts.edit")]
    [HandlerForCommand("smartdesign.task.edit_task")]
    [HandlerForCommand("smartdesign.ticket.edit_ticket")]
    public class SwitchToEditCommandHandler : EditCommandHandler
    {
        #region Constructors

        public SwitchToEditCommandHandler (IRecordNavigationFactory recordNavigationFactory,
                                           INavigationService navigationService,
                                           ICoreDataObjectFactory dataObjectFactory,
                                           IDataObjectRepository dataObjectRepository,
                                           IWindowManager windowManager,
                                           IAvailabilitySet availabilitySet,
                                           IPopupViewModelFactory popupViewModelFactory) :
            base(recordNavigationFactory, navigationService, dataObjectFactory, dataObjectRepository, windowManager, availabilitySet, popupViewModelFactory)
        {
        }
        #endregion

        #region ICommandHandler

        public override CommandCanExecuteState CanExecute()
        {
            // The null-conditional chain yields null when there is no source form or no
            // definition, so the result is a nullable bool rather than a plain one.
            var hasEditState = ExecutionContext.SourceForm?.Definition?.States.ContainsKey(FormState.Edit);
            // Comparing with true treats both null and false as a missing edit state, so a form
            // without a definition is never executable here.
            if (hasEditState != true)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // Only forms that pass the edit-state check reach the base class rules, which may
            // still refuse execution.
            return base.CanExecute();
        }
        #endregion
    }
}

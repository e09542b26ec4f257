/*
 * Closes a popup form when the user cancels. If the edited object has uncommitted new descendants,
 * it first asks the user to confirm discarding them. The form is dismissed with a negative result
 * only when no confirmation is needed or the user picks the positive dialog action.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.base.cancel")]
    [HandlerForCommand("smartdesign.opportunity.cancel_position")]
    public class CancelChangesCommandHandler : CommandHandler
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDialogManager _dialogManager;

        public CancelChangesCommandHandler(IMainThreadDispatcher mainThreadDispatcher, IDialogManager dialogManager)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _dialogManager = dialogManager;
        }
        
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Only popup forms that allow dismissal can be cancelled, so a form with a null
            // PopupStyle makes the command unavailable.
            return sourceForm.PopupStyle != null && sourceForm.IsDismissable;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Confirmation is needed only when the execution context supplies a core data object
            // and at least one of its new descendants is uncommitted. Without a source object, the
            // form closes without asking.
            bool confirmationRequired = ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject) && coreDataObject.Editing.NewDescendants.Any(node => node.IsUncommitted);
            bool confirmed = !confirmationRequired || await ConfirmDiscardAsync();
            if (confirmed)
            {
                _mainThreadDispatcher.Invoke(() => sourceForm.DismissAsync(ModalFormResultType.Negative));
            }
        }

        private async Task<bool> ConfirmDiscardAsync()
        {
            DialogViewModel dialogViewModel = DialogBuilder.CreateDialog(Strings.NestedEditDiscardNestedRecordsDialogTitle, Strings.NestedEditDiscardNestedRecordsDialogMessage)
                .WithPositiveAction(Strings.NestedEditDiscardNestedRecordsDialogPositiveCaption)
                .WithNegativeAction(Strings.DialogCancel)
                .Build();

            // Any dialog result other than Positive, including the Cancel action, leaves the form
            // open.
            return (await _dialogManager.ShowDialogAsync(dialogViewModel)) == DialogResult.Positive;
        }
    }
}

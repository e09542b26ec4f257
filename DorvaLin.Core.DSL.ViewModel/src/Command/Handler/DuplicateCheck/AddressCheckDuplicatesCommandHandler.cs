/*
 * Runs a manual duplicate check for a new address record when the duplicate-check feature is
 * available. A result with no duplicates shows a warning-style notification. A selected duplicate
 * replaces the record being edited with the existing one and dismisses the edit form with that
 * record as its result. Check-specific failures appear as a notification with the exception's
 * display message, and any other failure is logged and shown in a generic error dialog.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using ObjectTypeNames = LorleRix.DomainEntity.ObjectTypeNames;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DuplicateCheck
{
    [HandlerForCommand("smartdesign.address.check_duplicates")]
    public class AddressCheckDuplicatesCommandHandler : Framework.Command.Handler.CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<AddressCheckDuplicatesCommandHandler>();
        private readonly IAddressDuplicateCheckHandler _addressDuplicateCheckHandler;
        private readonly IWindowManager _windowManager;
        private readonly IFeatureSet _featureSet;
        private readonly IDataObjectRepository _dataObjectRepository;

        public AddressCheckDuplicatesCommandHandler(IAddressDuplicateCheckHandler addressDuplicateCheckHandler, IWindowManager windowManager, IFeatureSet featureSet, IDataObjectRepository dataObjectRepository)
        {
            _addressDuplicateCheckHandler = addressDuplicateCheckHandler;
            _windowManager = windowManager;
            _featureSet = featureSet;
            _dataObjectRepository = dataObjectRepository;
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // All four conditions must hold: the feature is available, the source object is an
            // ICoreDataObject, its object type name is Address, and it is still new.
            return _featureSet.AddressDuplicateCheck.IsAvailable
                && ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject)
                && coreDataObject.ObjectTypeName == ObjectTypeNames.Address
                && coreDataObject.IsNew;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // The source object is fetched again here; if it is not an ICoreDataObject, the
            // command ends without doing anything.
            if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject))
            {
                return;
            }

            try
            {
                await CheckForDuplicates(sourceForm, coreDataObject);
            }
            catch (DuplicateCheckException exception)
            {
                // DuplicateCheckException is caught before the general Exception so that its
                // DisplayMessage is shown instead of the generic error dialog.
                Logger.Error("Duplicate check failed", exception);
                ShowNotification(exception.DisplayMessage);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed executing duplicate check", exception);
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
            }
        }

        private async Task CheckForDuplicates(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
        {
            var result = await _addressDuplicateCheckHandler.ManualCheck(coreDataObject, sourceForm);

            // Result types other than the two handled cases fall through the switch with no
            // action.
            switch (result.Type)
            {
                case DuplicateCheckResultType.NoDuplicatesFound:

                    ShowNotification(Strings.AddressDuplicateCheckNoDuplicatesFound);
                    break;

                case DuplicateCheckResultType.DuplicateSelected:

                    // A selected duplicate leaves everything unchanged unless the checked record
                    // is the one on a matching edit form.
                    if (IsDataObjectOnEditForm(sourceForm, coreDataObject))
                    {
                        // The record is replaced first, and only then is the form dismissed with a
                        // DataObjectEditingResult that wraps the selected record.
                        await coreDataObject.Editing.ReplaceWithExistingAsync(_dataObjectRepository, result.SelectedCoreDataObject);

                        var modalFormResult = ModalFormResult.CreateWithResultObject(new DataObjectEditingResult(result.SelectedCoreDataObject));
                        await sourceForm.DismissAsync(modalFormResult);
                    }
                    break;
            }
        }

        private void ShowNotification(string message)
        {
            // The no-duplicates message and check-failure messages both use this warning icon key.
            var notification = new NotificationViewModel(message, "notification_icon_warning");
            _windowManager.ShowNotification(notification);
        }

        private bool IsDataObjectOnEditForm(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
        {
            // True only for a non-null form in Edit mode whose primary context item holds a data
            // object with the same object type and GGUID as the checked record; any failed step
            // yields false.
            return sourceForm != null
                    && sourceForm.Mode == DSL.Model.Form.FormState.Edit
                    && sourceForm.Context.TryGetPrimary<Framework.Context.Item.IContextItemWithDataObject>(out var contextItemWithDataObject)
                    && contextItemWithDataObject.DataObject != null
                    && contextItemWithDataObject.DataObject.ObjectType == coreDataObject.ObjectType
                    && contextItemWithDataObject.DataObject.GGUID == coreDataObject.GGUID;
        }
    }
}

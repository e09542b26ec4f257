using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.DuplicateCheck 
{
    /// <summary>
    /// Handles user triggered duplicate checks of addresses.
    /// </summary>
    [HandlerForCommand("smartdesign.address.check_duplicates")]
    // ReSharper disable once InconsistentNaming
    public class AddressCheckDuplicatesCommandHandler : CommandHandler
    {
        #region Fields

        private static readonly ILogger Logger = LogManager.Get<AddressCheckDuplicatesCommandHandler>();

        private readonly IAddressDuplicateCheckHandler _addressDuplicateCheckHandler;
        private readonly IWindowManager _windowManager;
        private readonly IFeatureSet _featureSet;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly INavigationHelper _navigationHelper;

        #endregion


        #region Constructors

        /// <inheritdoc />
        public AddressCheckDuplicatesCommandHandler(IAddressDuplicateCheckHandler addressDuplicateCheckHandler, IWindowManager windowManager, IFeatureSet featureSet, IDataObjectRepository dataObjectRepository, INavigationHelper navigationHelper)
        {
            _addressDuplicateCheckHandler = addressDuplicateCheckHandler;
            _windowManager = windowManager;
            _featureSet = featureSet;
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
        }

        #endregion


        #region Nested command execution methods

        /// <inheritdoc />
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // The check is offered only when the feature is available and the source object is an
            // address that is either new or not currently being edited.
            return _featureSet.AddressDuplicateCheck.IsAvailable
                   && ExecutionContext.TryGetSourceObject(out ICoreDataObject addressCoreDataObject)
                   && addressCoreDataObject.ObjectTypeName == ObjectTypeNames.Address
                   && (addressCoreDataObject.IsNew || addressCoreDataObject.IsEditingObject == false); // Unfortunately we don't have any information about in which AddressRecord field has been changed index or not: field information would be helpfull, because we only need to check the duplicates, if the index has changen.
        }

        /// <inheritdoc />
        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Without a source object there is nothing to check, so the command ends silently
            // without any message.
            if (!ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject))
            {
                return;
            }

            // Execute the full textual check including the duplicate handling.
            try
            {
                await CheckForDuplicates(sourceForm, coreDataObject);
            }
            catch (DuplicateCheckException ex)
            {
                // A DuplicateCheckException carries a message meant for the user, so it is shown
                // as a warning notification rather than as an error dialog.
                Logger.Error("Duplicate check failed", ex);

                ShowNotification(ex.DisplayMessage);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and answered with a generic error dialog, so no
                // exception escapes the command.
                Logger.Error("Failed executing duplicate check", ex);

                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
            }
        }

        /// <summary>
        /// Performs the actual checking against the duplicate function. In case of detected duplicates the user gets asked what to do.
        /// </summary>
        /// <param name="sourceForm">The form view model.</param>
        /// <param name="coreDataObject">The core data object for the duplicate check.</param>
        /// <returns></returns>
        private async Task CheckForDuplicates(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
        {
            // The manual check itself asks the user what to do when duplicates are found; the
            // result tells which choice was made.
            DuplicateCheckResult checkResult = await _addressDuplicateCheckHandler.ManualCheck(coreDataObject, sourceForm);

            switch (checkResult.Type)
            {
                case DuplicateCheckResultType.NoDuplicatesFound:
                    // A new address only gets a notification, an existing address gets a hint dialog.
                    if (coreDataObject.IsNew)
                    {
                        ShowNotification(Strings.AddressDuplicateCheckNoDuplicatesFound);
                    }
                    else
                    {
                        await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.AddressDuplicateCheckNoDuplicatesFound);
                    }
                    break;
                case DuplicateCheckResultType.DuplicateSelected:
                    // An existing address is left unchanged and the user is taken to the chosen
                    // duplicate instead.
                    if (!coreDataObject.IsNew)
                    {
                        // In case of an existing address we navigate to the selected duplicate.
                        _navigationHelper.NavigateTo(checkResult.SelectedCoreDataObject, sourceForm);
                    }
                    else
                    {
                        // If the address is part of an edit form, we replace the new address with with the duplicate (prestate) and directly save them.
                        if (IsDataObjectOnEditForm(sourceForm, coreDataObject))
                        {
                            // The replacement only happens when the new address is the primary
                            // object of the form in edit mode; otherwise the form is closed with
                            // the duplicate but nothing is replaced.
                            await coreDataObject.Editing.ReplaceWithExistingAsync(_dataObjectRepository, checkResult.SelectedCoreDataObject);
                        }

                        // The chosen duplicate, not the new address, becomes the result object, so
                        // the caller receives the existing record.
                        var editingResult = new DataObjectEditingResult(checkResult.SelectedCoreDataObject, false);

                        // The form is closed as saved so the caller treats the duplicate as the
                        // outcome of the form.
                        await sourceForm.DismissAsync(ModalFormResult.CreateWithResultObject(editingResult, ModalFormResultType.Positive));
                    }
                    break;
                // Cancelling leaves both the form and the address untouched.
                case DuplicateCheckResultType.Cancelled:
                    // Do nothing (user has cancelled the operation).
                    break;
            }
        }

        private void ShowNotification(string message)
        {
            var notification = new NotificationViewModel(message, "notification_icon_warning");
            _windowManager.ShowNotification(notification);
        }

        private bool IsDataObjectOnEditForm(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
        {
            // All conditions must hold: a null form, a form outside edit mode, or a primary object
            // of another type or GGUID counts as not being on the edit form.
            return sourceForm != null
                   && sourceForm.Mode == Model.Form.FormState.Edit
                   && sourceForm.Context.TryGetPrimary(out IContextItemWithDataObject formDataObject)
                   && formDataObject.DataObject != null
                   && formDataObject.DataObject.ObjectType == coreDataObject.ObjectType
                   && formDataObject.DataObject.GGUID == coreDataObject.GGUID;
        }

        #endregion
    }
}

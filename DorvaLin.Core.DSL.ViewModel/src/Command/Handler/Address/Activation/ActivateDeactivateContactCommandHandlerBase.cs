/*
 * Sets an address record's Deactivated field to a value chosen by a subclass, with extra dialogs
 * and a follow-up step when the address is a company. CanExecute and ExecuteAsync share one
 * completion task that loads the full address record: CanExecute reads its result without waiting,
 * and ExecuteAsync awaits it first. ExecuteAsync may ask a company user to confirm, saves an
 * edited clone, and shows a success notification. For companies it may then offer to apply the
 * change to the contact persons through a subclass hook, and it finally reloads the window.
 * Subclasses supply the target value, the dialog texts and the backend call for contact persons.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.Activation
{
    public abstract class ActivateDeactivateContactCommandHandlerBase : CommandHandler
    {
        /// <summary>
        /// Shared by every subclass; both error paths below write to it.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<ActivateContactCommandHandler>();
        private readonly IDataObjectRepository                       _dataObjectRepository;
        private readonly IWindowManager                              _windowManager;
        private readonly ICoreDataObjectFactory                      _coreDataObjectFactory;
        private readonly IServerFeatureSet                           _serverFeatureSet;
        private readonly IDeviceInfoProvider                         _deviceInfoProvider;
        /// <summary>
        /// Built in the constructor with this handler as its owner, so CanExecute and ExecuteAsync
        /// both read the same completed address object.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        /// <summary>
        /// The value written into the Deactivated field. CanExecute offers the command only when
        /// the current value differs from it, and the log messages use it to choose "deactivating"
        /// or "activating".
        /// </summary>
        protected abstract bool   DeactivatedFieldNewValue { get; }
        protected abstract string CompanyActionWithContactPersonsTitle { get; }
        protected abstract string CompanyActionWithContactPersonsMessage { get; }
        protected abstract string CompanyActionWithoutContactPersonsTitle { get; }
        protected abstract string CompanyActionWithoutContactPersonsMessage { get; }
        protected abstract string CompanyActionWithoutContactPersonsOfflineTitle { get; }
        protected abstract string CompanyActionWithoutContactPersonsOfflineMessage { get; }

        protected ActivateDeactivateContactCommandHandlerBase(
            IDataObjectRepository dataObjectRepository,
            IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IServerFeatureSet serverFeatureSet,
            IDeviceInfoProvider deviceInfoProvider)
        {
            _dataObjectRepository  = dataObjectRepository;
            _windowManager         = windowManager;
            _coreDataObjectFactory = coreDataObjectFactory;
            _serverFeatureSet      = serverFeatureSet;
            _deviceInfoProvider    = deviceInfoProvider;
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(_dataObjectRepository, this);
        }

        /// <summary>
        /// Gives one of three states: NotExecutable, Indeterminate while the full record is still
        /// loading, or Executable.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            ICoreDataObject address;
            // The form must be in edit mode and its source object must be an address; otherwise
            // nothing else is checked.
            if (ExecutionContext.SourceForm.Mode != FormState.Edit ||
                !ExecutionContext.TryGetSourceObject(out address) ||
                address.ObjectTypeName != ObjectTypeNames.Address)
                return CommandCanExecuteState.NotExecutable;

            ICoreDataObject extendedAddress;
            // Indeterminate means the completion task has no result yet, so the caller can ask
            // again once loading finishes.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out extendedAddress))
                return CommandCanExecuteState.Indeterminate;

            // All three must hold: the record is writable, its flag differs from the target, and
            // the field's Right, cast to int, is at least 32768. For example, with a target of
            // true and an address that is already deactivated, the second test fails and the
            // result is NotExecutable.
            if (!(extendedAddress.WrappedDataObject.Writable &&
                extendedAddress[FieldNames.Address.Deactivated].GetValue<bool>() != DeactivatedFieldNewValue &&
                (int)extendedAddress[FieldNames.Address.Deactivated].Right >= 32768))
                return CommandCanExecuteState.NotExecutable;

            return CommandCanExecuteState.Executable;
        }

        // ReSharper disable once AsyncConverter.AsyncMethodNamingConvention
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Awaited before CanExecute so the check below sees a finished result rather than
            // Indeterminate.
            var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
            // Checks again at run time, since the state that made the command available may have
            // changed.
            if (CanExecute() != CommandCanExecuteState.Executable || coreDataObject == null)
                return CommandResult.Failure;

            var isCompany = AddressUtil.GetAddressType(coreDataObject) == AddressUtil.AddressType.Company;
            // False means the user cancelled or the save failed. In that case no notification, no
            // contact-person step and no reload take place.
            if (!await ActivateDeactivateAsync(coreDataObject, isCompany, cancellationToken))
                return CommandResult.Failure;

            var notificationViewModel = new NotificationViewModel(Strings.NotificationRecordSaved, "notification_icon_success");
            _windowManager.ShowNotification(notificationViewModel);

            // Runs only after the address itself is saved. Failures here are only logged, so the
            // command still returns Success.
            await ActivateDeactivateContactPersonsAsync(coreDataObject, isCompany, cancellationToken);

            await ExecutionContext.ExecuteWithProgressAsync(() => _windowManager.ReloadAsync());
            return CommandResult.Success;
        }

        // ReSharper disable once AsyncConverter.AsyncMethodNamingConvention
        private async Task<bool> ActivateDeactivateAsync(ICoreDataObject coreDataObject, bool isCompany, CancellationToken cancellationToken)
        {
            // Only company addresses get this first prompt; a true result means the user chose
            // Cancel.
            if(isCompany)
                if (await PromptAbortingCompanyActionAsync())
                    return false;

            try
            {
                // The change is made on a clone for editing, and only the clone is passed to
                // UpdateAsync.
                var editingCoreDataObject = _coreDataObjectFactory.CloneForEditing(coreDataObject);
                editingCoreDataObject[FieldNames.Address.Deactivated].SetValue(DeactivatedFieldNewValue);

                // UpdateAsync takes a token source, so a new source is linked to the caller's
                // token; cancelling the caller's token cancels the update.
                var cancellationTokenSource = new CancellationTokenSource();
                cancellationToken.Register(() => cancellationTokenSource.Cancel());
                await ExecutionContext.ExecuteWithProgressAsync(
                    () => _dataObjectRepository.UpdateAsync(editingCoreDataObject, false, cancellationTokenSource));
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Failed " + (DeactivatedFieldNewValue ? "deactivating" : "activating") + " contact", e);
                await _windowManager.ShowDialogAsync(
                    Strings.ErrorTitle,
                    Strings.ErrorMessageSaveFailed);
                return false;
            }
        }

        // ReSharper disable once AsyncConverter.AsyncMethodNamingConvention
        private async Task<bool> PromptAbortingCompanyActionAsync()
        {
            // When the server lacks the contact-person feature, the user is warned that the action
            // will not cover contact persons. The offline check below is reached only when the
            // feature is available.
            if (!_serverFeatureSet.ActivateDeactivateContactPersons.IsAvailable)
            {
                var dialogResult = await _windowManager.ShowDialogAsync(
                    DialogBuilder.CreateDialog(CompanyActionWithoutContactPersonsTitle, CompanyActionWithoutContactPersonsMessage)
                        .WithPositiveAction(CompanyActionWithoutContactPersonsTitle)
                        .WithNegativeAction(Strings.CancelButtonCaption)
                        .Build());
                // Only Cancel (Negative) aborts; any other dialog result lets the save go ahead.
                return dialogResult == DialogResult.Negative;
            }

            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                var dialogResult = await _windowManager.ShowDialogAsync(
                    DialogBuilder.CreateDialog(CompanyActionWithoutContactPersonsOfflineTitle, CompanyActionWithoutContactPersonsOfflineMessage)
                        .WithPositiveAction(CompanyActionWithoutContactPersonsOfflineTitle)
                        .WithNegativeAction(Strings.CancelButtonCaption)
                        .Build());
                return dialogResult == DialogResult.Negative;
            }

            // Feature available and online: no warning is shown here, because the contact persons
            // are offered afterwards.
            return false;
        }

        // ReSharper disable once AsyncConverter.AsyncMethodNamingConvention
        private async Task ActivateDeactivateContactPersonsAsync(ICoreDataObject coreDataObject, bool isCompany, CancellationToken cancellationToken)
        {
            // Returns without doing anything for non-company addresses or when the user does not
            // answer Yes.
            if (!isCompany || !await PromptCompanyContactPersonHandlingAsync())
                return;

            try
            {
                await ExecutionContext.ExecuteWithProgressAsync(
                    () => ExecuteContactPersonBackendCallAsync(coreDataObject.GGUID, cancellationToken));
            }
            catch (Exception e)
            {
                Logger.Error("Failed " + (DeactivatedFieldNewValue ? "deactivating" : "activating") + " contact persons.", e);
            }
        }

        // ReSharper disable once AsyncConverter.AsyncMethodNamingConvention
        private async Task<bool> PromptCompanyContactPersonHandlingAsync()
        {
            // Uses the opposite condition to the warnings in PromptAbortingCompanyActionAsync, so
            // a company user sees either a warning before the save or this question after it,
            // never both.
            if (_serverFeatureSet.ActivateDeactivateContactPersons.IsAvailable && _deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                var dialogResult = await _windowManager.ShowDialogAsync(DialogBuilder
                    .CreateDialog(CompanyActionWithContactPersonsTitle, CompanyActionWithContactPersonsMessage)
                    .WithPositiveAction(Strings.DialogYesButtonText)
                    .WithNegativeAction(Strings.DialogNoButtonText)
                    .Build());
                // Returns true only on Yes; No or any other result leaves the contact persons
                // unchanged.
                return dialogResult == DialogResult.Positive;
            }
            return false;
        }

        /// <summary>
        /// Subclass hook that receives the company's GGUID. Any exception it throws is caught and
        /// logged by ActivateDeactivateContactPersonsAsync.
        /// </summary>
        protected abstract Task ExecuteContactPersonBackendCallAsync(GUID companyGuid, CancellationToken cancellationToken);
    }
}

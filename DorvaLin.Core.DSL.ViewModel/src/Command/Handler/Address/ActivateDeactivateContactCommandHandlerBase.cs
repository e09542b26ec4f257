/*
 * Switches the Deactivated field of an address shown in a read-only form and, for companies, can
 * apply the same change to the company's contact persons. CanExecute gates the command on the
 * complete data object loaded by the shared task. ExecuteAsync saves an edited clone carrying the
 * new value, shows a success notification, offers the contact-person step, then reloads the
 * window. Subclasses supply the target flag value, the dialog texts and the backend call for the
 * contact persons.
 */
using VelreRa.Logging;
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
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

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address
{
    public abstract class ActivateDeactivateContactCommandHandlerBase : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<ActivateContactCommandHandler>();

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IWindowManager _windowManager;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        /// <summary>
        /// Loads the complete data object of the source object; CanExecute reads it without waiting
        /// via TryGetResult, while ExecuteAsync awaits it.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        protected ActivateDeactivateContactCommandHandlerBase(IDataObjectRepository dataObjectRepository, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IServerFeatureSet serverFeatureSet, IDeviceInfoProvider deviceInfoProvider)
        {
            _dataObjectRepository = dataObjectRepository;
            _windowManager = windowManager;
            _coreDataObjectFactory = coreDataObjectFactory;
            _serverFeatureSet = serverFeatureSet;
            _deviceInfoProvider = deviceInfoProvider;
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(_dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Any form mode other than Read, a missing source object or a non-Address type
            // disables the command before the complete object is consulted.
            if (ExecutionContext.SourceForm.Mode != Model.Form.FormState.Read || 
                !ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject) ||
                coreDataObject.ObjectTypeName != ObjectTypeNames.Address)
                return CommandCanExecuteState.NotExecutable;

            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var result))
                return CommandCanExecuteState.NotExecutable;

            // Also disabled when the object is not writable, when Deactivated already holds the
            // target value, or when the field right is below Edit. Example: for deactivation the
            // target is true, so an address whose Deactivated is already true cannot be
            // deactivated again.
            if (!result.WrappedDataObject.Writable ||
                result[FieldNames.Address.Deactivated].GetValue<bool>() == DeactivatedFieldNewValue ||
                result[FieldNames.Address.Deactivated].Right < AccessRightFlags.Edit)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // CanExecute runs again after the awaited load, so its checks apply to the object just
            // obtained; a null result also fails.
            var result = await _completeCoreDataObjectCommandTask.GetResultAsync();
            if (CanExecute() != CommandCanExecuteState.Executable || result == null)
                return CommandResult.Failure;

            var isCompany = result.GetAddressType() == AddressUtil.AddressType.Company;

            // The company or contact is saved first; a cancelled company prompt or a failed save
            // ends the command with Failure before anything else runs.
            if (!await ActivateDeactivateAsync(result, isCompany, cancellationToken))
                return CommandResult.Failure;

            _windowManager.ShowNotification(new NotificationViewModel(Strings.NotificationRecordSaved, "notification_icon_success"));

            // Runs only after a successful save; its errors are logged inside and leave the
            // Success result unchanged.
            await ActivateDeactivateContactPersonsAsync(result, isCompany, cancellationToken);

            await ExecutionContext.ExecuteWithProgressAsync(async () => await _windowManager.ReloadAsync());

            return CommandResult.Success;
        }

        private async Task<bool> ActivateDeactivateAsync(ICoreDataObject coreDataObject, bool isCompany, System.Threading.CancellationToken cancellationToken)
        {
            if (isCompany && await PromptAbortingCompanyActionAsync())
                return false;

            try
            {
                // The displayed object stays untouched: only the editing clone receives the target
                // value.
                var editingCoreDataObject = _coreDataObjectFactory.CloneForEditing(coreDataObject);
                editingCoreDataObject[FieldNames.Address.Deactivated].SetValue(DeactivatedFieldNewValue);

                // UpdateAsync takes a CancellationTokenSource, so a new source is created and
                // cancelled through a registration on the caller's token.
                var cancellationTokenSource = new System.Threading.CancellationTokenSource();
                cancellationToken.Register(() => cancellationTokenSource.Cancel());

                await ExecutionContext.ExecuteWithProgressAsync(async () => await _dataObjectRepository.UpdateAsync(editingCoreDataObject, false, cancellationTokenSource));

                return true;
            }
            catch (Exception exception)
            {
                // Any exception from cloning, setting the field or updating is logged, reported in
                // a save-failed dialog and turned into false.
                Logger.Error("Failed " + (DeactivatedFieldNewValue ? "deactivating" : "activating") + " contact", exception);

                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);

                return false;
            }
        }

        /// <summary>
        /// Returns true to abort. Without the server feature the user is warned that only the
        /// company changes; with the feature but no server connection the offline warning appears.
        /// In both, only a Negative (Cancel) result aborts. With the feature available and the
        /// device online, no dialog appears and false is returned.
        /// </summary>
        private async Task<bool> PromptAbortingCompanyActionAsync()
        {
            if (!_serverFeatureSet.ActivateDeactivateContactPersons.IsAvailable)
            {
                var withoutPersonsDialog = DialogBuilder.CreateDialog(
                        CompanyActionWithoutContactPersonsTitle,
                        CompanyActionWithoutContactPersonsMessage)
                    .WithPositiveAction(CompanyActionWithoutContactPersonsTitle)
                    .WithNegativeAction(Strings.CancelButtonCaption)
                    .Build();

                var dialogResult = await _windowManager.ShowDialogAsync(withoutPersonsDialog);
                return dialogResult == DialogResult.Negative;
            }

            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                var offlineDialog = DialogBuilder.CreateDialog(
                        CompanyActionWithoutContactPersonsOfflineTitle, 
                        CompanyActionWithoutContactPersonsOfflineMessage)
                    .WithPositiveAction(CompanyActionWithoutContactPersonsOfflineTitle)
                    .WithNegativeAction(Strings.CancelButtonCaption)
                    .Build();

                var dialogResult = await _windowManager.ShowDialogAsync(offlineDialog);
                return dialogResult == DialogResult.Negative;
            }

            return false;
        }

        private async Task ActivateDeactivateContactPersonsAsync(ICoreDataObject coreDataObject, bool isCompany, System.Threading.CancellationToken cancellationToken)
        {
            if (!isCompany)
                return;

            if (!await PromptCompanyContactPersonHandlingAsync())
                return;

            try
            {
                // The company's GGUID goes to the subclass backend call; failures are logged only,
                // since the company save has already succeeded.
                await ExecutionContext.ExecuteWithProgressAsync(async () => await ExecuteContactPersonBackendCallAsync(coreDataObject.GGUID, cancellationToken));
            }
            catch (Exception exception)
            {
                Logger.Error("Failed " + (DeactivatedFieldNewValue ? "deactivating" : "activating") + " contact persons." , exception);
            }
        }

        /// <summary>
        /// Returns false without a dialog in exactly the cases where the abort prompt already
        /// warned; otherwise only a Positive (Yes) answer returns true.
        /// </summary>
        private async Task<bool> PromptCompanyContactPersonHandlingAsync()
        {
            if (!_serverFeatureSet.ActivateDeactivateContactPersons.IsAvailable || !_deviceInfoProvider.ConnectionToTheServerAvailable)
                return false;

            var dialog = DialogBuilder.CreateDialog(
                    CompanyActionWithContactPersonsTitle,
                    CompanyActionWithContactPersonsMessage)
                .WithPositiveAction(Strings.DialogYesButtonText)
                .WithNegativeAction(Strings.DialogNoButtonText)
                .Build();

            var dialogResult = await _windowManager.ShowDialogAsync(dialog);
            return dialogResult == DialogResult.Positive;
        }

        /// <summary>
        /// Target value for Deactivated; CanExecute compares the current value against it, and it
        /// picks the log wording.
        /// </summary>
        protected abstract bool DeactivatedFieldNewValue { get; }

        protected abstract string CompanyActionWithContactPersonsTitle { get; }

        protected abstract string CompanyActionWithContactPersonsMessage { get; }

        /// <summary>
        /// The Without titles also label the confirming button of their warning dialogs.
        /// </summary>
        protected abstract string CompanyActionWithoutContactPersonsTitle { get; }

        protected abstract string CompanyActionWithoutContactPersonsMessage { get; }

        protected abstract string CompanyActionWithoutContactPersonsOfflineTitle { get; }

        protected abstract string CompanyActionWithoutContactPersonsOfflineMessage { get; }

        /// <summary>
        /// Updates the contact persons of the company with the given GGUID; exceptions are logged
        /// by the caller.
        /// </summary>
        protected abstract Task ExecuteContactPersonBackendCallAsync(GUID companyGuid, System.Threading.CancellationToken cancellationToken);
    }
}

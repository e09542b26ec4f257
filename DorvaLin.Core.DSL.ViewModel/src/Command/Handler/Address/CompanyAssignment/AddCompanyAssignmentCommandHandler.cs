/*
 * Lets the user pick a company for a single contact on a form in edit mode, then assigns that
 * company to the contact and saves it. CanExecute and the later save both read the contact's full
 * data object from one shared completion task. ExecuteAsync checks the server connection, then
 * opens the company search form and registers a dismissing handler. That handler runs the
 * assignment and save under a progress indicator on a cloned copy, and reports save errors in
 * dialogs instead of throwing them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.CompanyAssignment
{
    [HandlerForCommand("smartdesign.address.add_company_assignment")]
    public class AddCompanyAssignmentCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<AddCompanyAssignmentCommandHandler>();

        /// <summary>
        /// Intent id wrapped in an IntentProperty to open the company search form.
        /// </summary>
        private const string INTENTID_COMPANY_SEARCH = "smartdesign.address.OpenCompanyAddressSearch";

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        private readonly IWindowManager _windowManager;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public AddCompanyAssignmentCommandHandler(
            IDataObjectRepository dataObjectRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            ISpecialLinkDefinitionProvider specialLinkDefinitionProvider,
            IWindowManager windowManager,
            IDeviceInfoProvider deviceInfoProvider)
        {
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
            _windowManager = windowManager;
            _deviceInfoProvider = deviceInfoProvider;
            // The task is built with the repository and this handler. CanExecute polls it
            // synchronously, and AssignCompanyAndSaveAsync awaits it after the search closes.
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            var form = ExecutionContext.SourceForm;

            if (form == null ||
                form.Mode != DSL.Model.Form.FormState.Edit)
                return CommandCanExecuteState.NotExecutable;

            // While the task has no result yet, the state is Indeterminate rather than blocking
            // here until the object loads.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
                return CommandCanExecuteState.Indeterminate;

            // A missing object, or any address type other than a single contact, makes the command
            // unavailable.
            if (coreDataObject == null ||
                !IsSingleContact(coreDataObject))
                return CommandCanExecuteState.NotExecutable;

            return CommandCanExecuteState.Executable;
        }

        private bool IsSingleContact(ICoreDataObject coreDataObject)
        {
            return AddressUtil.GetAddressType(coreDataObject) == AddressUtil.AddressType.SingleContact;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // When offline, an error dialog is shown and Failure is returned before the search
            // form is opened.
            if (!this._deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                this._windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return Task.FromResult(CommandResult.Failure);
            }

            OpenTargetSelector();
            // Success only means navigation was started. The assignment and save happen later in
            // HandleAddressSearchResponse, so their outcome is not part of this result.
            return Task.FromResult(CommandResult.Success);
        }

        private void OpenTargetSelector()
        {
            var intentProperty = new IntentProperty(INTENTID_COMPANY_SEARCH);
            // If there is no source form, nothing opens, yet ExecuteAsync still reports Success.
            ExecutionContext.SourceForm?.Navigate(intentProperty, new NavigationOptions()
                .WithFormParameters(formParameters =>
                {
                    formParameters.WithEventHandler<FormDismissingEvent>(HandleAddressSearchResponse);
                }));
        }

        internal async Task HandleAddressSearchResponse(FormDismissingEvent dismissingEvent)
        {
            // Only a positive dismissal with a DataObjectResult holding a non-null object goes on.
            // Cancelling or returning no object leaves the contact untouched.
            if (dismissingEvent.Result?.Type == ModalFormResultType.Positive &&
                dismissingEvent.Result.TryGetResultObject<DataObjectResult>(out var dataObjectResult) &&
                dataObjectResult.CoreDataObject != null)
            {
                await dismissingEvent.Form.ExecuteWithProgressAsync(async () =>
                {
                    await AssignCompanyAndSaveAsync(dataObjectResult.CoreDataObject);
                });
            }
        }

        private async Task AssignCompanyAndSaveAsync(ICoreDataObject companyCoreDataObject)
        {
            // Awaits the same completion task used by CanExecute, so the contact shown in the form
            // is the one being changed.
            var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();

            if (coreDataObject != null)
            {
                // Edits are made on the object returned by CloneForEditing, not on the one held by
                // the completion task.
                var clonedCoreDataObject = _coreDataObjectFactory.CloneForEditing(coreDataObject);

                await AssignCompanyAsync(clonedCoreDataObject, companyCoreDataObject.GGUID);

                await SaveContactPersonAsync(clonedCoreDataObject);
            }
        }

        private async Task AssignCompanyAsync(ICoreDataObject contactPersonCoreDataObject, GUID companyGuid)
        {
            // The company is stored as its GUID string in the primary organisation field, and the
            // keep-synchronized flag is set to true.
            contactPersonCoreDataObject[FieldNames.Address.PrimaryOrganisation].SetValue(companyGuid.ToString());
            contactPersonCoreDataObject[FieldNames.Address.KeepSynchronized].SetValue(true);

            var linkDef = _specialLinkDefinitionProvider.GetContactPersonToCompanyLinkDefinition(contactPersonCoreDataObject);

            // Both fields are set even when no link definition is returned. In that case only the
            // link is skipped.
            if (linkDef != null)
            {
                await contactPersonCoreDataObject.Links.AddLinkAsync(contactPersonCoreDataObject.ObjectType, companyGuid, linkDef);
            }
        }

        private async Task SaveContactPersonAsync(ICoreDataObject contactPersonCoreDataObject)
        {
            try
            {
                await _dataObjectRepository.UpdateAsync(contactPersonCoreDataObject);
            }
            catch (Exception e) when (e.InnerException is IncorrectETagException)
            {
                // An update conflict is detected by the inner exception being an
                // IncorrectETagException, and the user is asked to reload.
                Logger.Error("Failed setting the company for the contact person because of update conflict.", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ConflictOnSaveItemChangedWithReloadMessage);
            }
            catch (Exception e)
            {
                // Any other failure is logged and shown as a generic save error. Neither catch
                // rethrows, so the progress call in HandleAddressSearchResponse completes
                // normally.
                Logger.Error("Failed setting the company for the contact person.", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
            }
        }
    }
}

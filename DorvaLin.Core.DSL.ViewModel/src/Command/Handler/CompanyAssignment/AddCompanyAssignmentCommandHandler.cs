/*
 * Adds a company assignment to a contact person. The command is executable only when the server is
 * reachable, the source form is in read mode and the loaded record is a single contact. Executing
 * it opens the company address search form and returns success at once. The actual change happens
 * later, when that form is dismissed with a positive result carrying a company record. The dismiss
 * handler then gets the contact person through the same completion task that CanExecute uses,
 * clones it for editing, sets the primary organisation and synchronisation fields, adds a
 * contact-to-company link when one is defined, and saves, reporting failures in a dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.CompanyAssignment
{
    [HandlerForCommand("smartdesign.address.add_company_assignment")]
    public class AddCompanyAssignmentCommandHandler : CommandHandler
    {
        /// <summary>
        /// Intent id passed to Navigate to open the company search form, whose dismissal delivers
        /// the selected company.
        /// </summary>
        private const string INTENTID_COMPANY_SEARCH = "smartdesign.address.OpenCompanyAddressSearch";
        private static readonly ILogger Logger = LogManager.Get<AddCompanyAssignmentCommandHandler>();

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        private readonly IWindowManager _windowManager;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        /// <summary>
        /// Shared by CanExecute and the save path, so the contact person checked for enablement is
        /// the one that is later edited; it is built in the constructor because it needs this
        /// handler instance.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public AddCompanyAssignmentCommandHandler(IDataObjectRepository dataObjectRepository, ICoreDataObjectFactory coreDataObjectFactory, ISpecialLinkDefinitionProvider specialLinkDefinitionProvider, IWindowManager windowManager, IDeviceInfoProvider deviceInfoProvider)
        {
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
            _windowManager = windowManager;
            _deviceInfoProvider = deviceInfoProvider;
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // A null SourceForm yields a null Mode, which is not Read, so a missing form also
            // disables the command.
            if (ExecutionContext.SourceForm?.Mode != Model.Form.FormState.Read)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // When the task cannot yet hand back the record, the state is Indeterminate rather
            // than NotExecutable, so the decision stays open.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            // A completed but null result, or any address type other than SingleContact, disables
            // the command.
            if (coreDataObject == null || !IsSingleContact(coreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        private bool IsSingleContact(ICoreDataObject coreDataObject)
        {
            return AddressUtil.GetAddressType(coreDataObject) == AddressUtil.AddressType.SingleContact;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // This only starts the search, so Success means navigation was requested, not that a
            // company was saved; saving runs later in HandleAddressSearchResponse.
            OpenTargetSelector();

            return Task.FromResult(CommandResult.Success);
        }

        private void OpenTargetSelector()
        {
            ExecutionContext.SourceForm?.Navigate(new IntentProperty(INTENTID_COMPANY_SEARCH), new NavigationOptions(NavigationFlags.None)
                .WithFormParameters(formParameters =>
                {
                    // Registering on the search form's dismissing event ties the user's choice
                    // back to this handler instance and its completion task.
                    formParameters.WithEventHandler<FormDismissingEvent>(HandleAddressSearchResponse);
                }));
        }

        internal async Task HandleAddressSearchResponse(FormDismissingEvent dismissingEvent)
        {
            // Cancelled or non-positive dismissals, results without a DataObjectResult, and
            // results with a null CoreDataObject all end here with no change.
            if (dismissingEvent.Result?.Type == ModalFormResultType.Positive && dismissingEvent.Result.TryGetResultObject<DataObjectResult>(out var dataObjectResult) && dataObjectResult.CoreDataObject != null)
            {
                // Assigning and saving run as a progress operation on the dismissing search form,
                // which shows progress for the duration of the save.
                await dismissingEvent.Form.ExecuteWithProgressAsync(async () =>
                {
                    await AssignCompanyAndSaveAsync(dataObjectResult.CoreDataObject);
                });
            }
        }

        private async Task AssignCompanyAndSaveAsync(ICoreDataObject companyCoreDataObject)
        {
            // Awaited rather than read with TryGetResult, so a record that is still loading is
            // waited for; a null result stops silently without saving.
            var contactPersonCoreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();

            if (contactPersonCoreDataObject == null)
            {
                return;
            }

            // All edits go to the object returned by CloneForEditing, and that object, not the
            // record the task returned, is the one saved.
            var editableContactPersonCoreDataObject =  _coreDataObjectFactory.CloneForEditing(contactPersonCoreDataObject);

            // Assignment must finish before saving so that both the field values and any added
            // link are part of the update.
            await AssignCompanyAsync(editableContactPersonCoreDataObject, companyCoreDataObject.GGUID);
            await SaveContactPersonAsync(editableContactPersonCoreDataObject);
        }

        private async Task AssignCompanyAsync(ICoreDataObject contactPersonCoreDataObject, GUID companyGuid)
        {
            // The company id is stored as its string form: a company whose GGUID is G gets
            // PrimaryOrganisation = G.ToString(), and KeepSynchronized is set to true alongside
            // it.
            contactPersonCoreDataObject[FieldNames.Address.PrimaryOrganisation].SetValue(companyGuid.ToString());
            contactPersonCoreDataObject[FieldNames.Address.KeepSynchronized].SetValue(true);

            var specialLinkDefinition = _specialLinkDefinitionProvider.GetContactPersonToCompanyLinkDefinition(contactPersonCoreDataObject);

            // When the provider returns no link definition, the fields are still set and saved,
            // but no link is added.
            if (specialLinkDefinition != null)
            {
                await contactPersonCoreDataObject.Links.AddLinkAsync(contactPersonCoreDataObject.ObjectType, companyGuid, specialLinkDefinition);
            }
        }

        private async Task SaveContactPersonAsync(ICoreDataObject contactPersonCoreDataObject)
        {
            try
            {
                // Failures are logged and shown to the user but not rethrown, so the dismiss
                // handler completes normally after a failed save.
                await _dataObjectRepository.UpdateAsync(contactPersonCoreDataObject, true);
            }
            catch (Exception exception) when (exception.InnerException is IncorrectETagException)
            {
                // An update conflict is recognised by an IncorrectETagException as the inner
                // exception; this filtered catch has to come before the general one, which would
                // otherwise take it and show the generic message.
                Logger.Error("Failed setting the company for the contact person because of update conflict.", exception);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ConflictOnSaveItemChangedWithReloadMessage);
            }
            catch (Exception exception)
            {
                // Any other failure, including one whose inner exception is not an ETag conflict,
                // gets the generic save-failed message.
                Logger.Error("Failed setting the company for the contact person.", exception);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
            }
        }
    }
}

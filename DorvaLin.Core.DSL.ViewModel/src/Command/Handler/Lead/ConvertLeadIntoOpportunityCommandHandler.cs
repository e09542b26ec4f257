/*
 * Turns a lead record into an opportunity on the server, then opens the new opportunity in an edit
 * form. CanExecute gates the command on the server feature, the source form's mode, permission to
 * create opportunities and the loaded source record. ExecuteAsync checks that gate again, requires
 * a network connection and then runs three steps under a progress indicator: convert on the
 * backend, mark the lead as converted, and copy its contact person link onto an editable clone of
 * the opportunity. Both methods read the source record through the shared
 * _completeCoreDataObjectCommandTask. CanExecute polls it without waiting, while ExecuteAsync
 * awaits it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Lead
{
    /// <summary>
    /// Both command identifiers resolve to this same handler.
    /// </summary>
    [HandlerForCommand("smartdesign.lead.convert_lead_into_opportunity")]
    [HandlerForCommand("smartdesignx.lead.convert_lead_into_opportunity")]
    public class ConvertLeadIntoOpportunityCommandHandler
        : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<ConvertLeadIntoOpportunityCommandHandler>();
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackend _backend;
        private readonly IRecordNavigationFactory _recordNavigationFactory;
        private readonly INavigationService _navigationService;
        private readonly Framework.Data.IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Supplies the fully loaded record the command acts on. It is built in the constructor
        /// rather than injected because it needs this handler instance.
        /// </summary>
        private readonly Util.CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public ConvertLeadIntoOpportunityCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IServerFeatureSet serverFeatureSet,
            IBackend backend, IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService,
            Framework.Data.IDataObjectRepository dataObjectRepository, ICoreDataObjectFactory coreDataObjectFactory,
            IDeviceInfoProvider deviceInfoProvider, IDialogManager dialogManager)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _backend = backend;
            _recordNavigationFactory = recordNavigationFactory;
            _navigationService = navigationService;
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _deviceInfoProvider = deviceInfoProvider;
            _dialogManager = dialogManager;

            _completeCoreDataObjectCommandTask = new Util.CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        /// <summary>
        /// Cheap static checks run before the source record is consulted. While that record is
        /// still loading the state is Indeterminate, not NotExecutable.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            if (!_serverFeatureSet.ConvertLeadIntoOpportunityEndpoint.IsAvailable
                || (ExecutionContext.SourceForm?.Mode == FormState.Edit)
                || !TryGetObjectTypeDefinition(ObjectTypeNames.Opportunity, out var objectTypeDefinition)
                || !objectTypeDefinition.CanCreate)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var result))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            // Only an editable lead qualifies; any other object type or a read-only lead disables
            // the command.
            if (result.ObjectTypeName != ObjectTypeNames.Lead || !result.Editable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Indeterminate passes this check on purpose, so the record is awaited below and
            // checked again there.
            if (CanExecute() == CommandCanExecuteState.NotExecutable)
            {
                return CommandResult.Failure;
            }

            // Conversion calls the backend, so without a connection the user gets a hint dialog
            // and nothing is changed.
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle,
                    Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            var leadCoreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();

            // Repeats the lead and editable checks because the CanExecute call above may have
            // returned Indeterminate before the record was available.
            if (leadCoreDataObject == null || leadCoreDataObject.ObjectTypeName != ObjectTypeNames.Lead
                || !leadCoreDataObject.Editable)
            {
                return CommandResult.Failure;
            }

            // Set inside the local function below, so it stays null if an exception is thrown
            // before the clone is assigned.
            ICoreDataObject? editableOpportunityObject = null;

            try
            {
                // The order matters: the lead is marked converted only after the opportunity
                // exists. The contact link is added to the in-memory clone, which is the object
                // the edit form later opens.
                async Task ConvertLeadToOpportunityTask()
                {
                    // 1. Convert Lead into Opportunity
                    var opportunityCoreDataObject = await ConvertToOpportunityAsync(leadCoreDataObject, cancellationToken);
                    editableOpportunityObject = _coreDataObjectFactory.CloneForEditing(opportunityCoreDataObject);

                    // 2. Update Lead 
                    await SetIsConvertStateOnLeadAsync(leadCoreDataObject, cancellationToken);

                    // 3. Add optional link to contact person
                    await AddContactPersonLinkToOpportunityAsync(leadCoreDataObject, editableOpportunityObject);
                }

                // Any exception from the three steps, including cancellation, is logged and
                // returned as Failure. Steps that finished before it stay done; for example, if
                // marking the lead fails, the opportunity already created on the server remains.
                await ExecutionContext.ExecuteWithProgressAsync(ConvertLeadToOpportunityTask);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to convert lead to opportunity", ex);
                return CommandResult.Failure;
            }

            // 4. Navigate to opportunity
            if (editableOpportunityObject == null)
            {
                return CommandResult.Failure;
            }

            try
            {
                // Only InvalidNavigationException is handled here; any other exception from
                // navigation propagates to the caller.
                NavigateToEditForm(editableOpportunityObject);
            }
            catch (InvalidNavigationException ex)
            {
                Logger.Error("Failed to navigate to opportunity", ex);
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                return CommandResult.Failure;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Thin wrapper so CanExecute and ConvertToOpportunityAsync share one lookup path.
        /// </summary>
        private bool TryGetObjectTypeDefinition(ObjectTypeName objectTypeName,
            out IObjectTypeDefinition objectTypeDefinition)
        {
            return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out objectTypeDefinition);
        }

        private void NavigateToEditForm(ICoreDataObject coreDataObject)
        {
            // Passes the source form so the edit navigation is built relative to where the command
            // was started.
            var navigationRequest = _recordNavigationFactory.CreateForEdit(ExecutionContext.SourceForm, coreDataObject)
                .Build();
            _navigationService.Navigate(navigationRequest);
        }

        private async Task SetIsConvertStateOnLeadAsync(ICoreDataObject leadCoreDataObject,
            CancellationToken cancellationToken)
        {
            // The Converted status flag is set on an editable clone, not on the object that was
            // passed in.
            var editableLeadCoreDataObject = _coreDataObjectFactory.CloneForEditing(leadCoreDataObject);
            await LeadUtils.SetStatusFlagAsync(editableLeadCoreDataObject,
                LeadUtils.LeadStatusFlag.Converted,
                true);
            // A separate source is created because UpdateAsync takes a CancellationTokenSource;
            // the registration forwards cancellation of the caller's token to it.
            var cancellationTokenSource = new CancellationTokenSource();

            // Disposing the registration after the update stops the callback from firing on a
            // later cancellation.
            using (cancellationToken.Register(() => cancellationTokenSource.Cancel()))
            {
                await _dataObjectRepository.UpdateAsync(editableLeadCoreDataObject, cancellationTokenSource: cancellationTokenSource);
            }
        }

        private async Task<ICoreDataObject?> ConvertToOpportunityAsync(ICoreDataObject leadCoreDataObject,
            CancellationToken cancellationToken)
        {
            // The server returns a tag holding the new record's type name and GGUID, and the full
            // record is then read from the repository. The result is null when no definition
            // exists for the returned type name.
            var createdOpportunityTag = await _backend.ConvertDataObject(ObjectTypeNames.Lead, leadCoreDataObject.GGUID,
                ObjectTypeNames.Opportunity, cancellationToken);
            return TryGetObjectTypeDefinition(createdOpportunityTag.ObjectTypeName, out var opportunityObjectTypeDefinition)
                ? await _dataObjectRepository.GetAsync(opportunityObjectTypeDefinition.ObjectType, createdOpportunityTag.GGUID,
                    cancellationToken: cancellationToken)
                : null;
        }

        private async Task AddContactPersonLinkToOpportunityAsync(ICoreDataObject leadCoreDataObject,
            ICoreDataObject opportunityCoreDataObject)
        {
            // Returns without change when either object is null, the lead has no contact person
            // link value, the link does not resolve, or the opportunity has no "CONTACT" link
            // definition for the target type. The pattern variables are only definitely assigned
            // when the whole condition holds, which is why they can be used after this check.
            if (leadCoreDataObject == null
                || opportunityCoreDataObject == null
                || !(
                    leadCoreDataObject[FieldNames.Lead.ContactPersonLink]
                        .GetValue<DorvaLin.Core.Framework.Data.ValueType.ILinkValue>() is { } linkValue
                    && await linkValue.GetLinkAsync() is { } contactPersonLink
                    && opportunityCoreDataObject.Links.TryResolveAttributedLinkDefinition(
                        contactPersonLink.TargetObjectType,
                        "CONTACT",
                        null,
                        null,
                        out var linkDefinition)))
            {
                return;
            }


            // The link points at the lead's contact person by type and GUID and uses the
            // definition resolved above.
            await opportunityCoreDataObject.Links.AddLinkAsync(contactPersonLink.TargetObjectType,
                contactPersonLink.TargetGuid, linkDefinition);
        }
    }
}

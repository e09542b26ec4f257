/*
 * Creates a new ticket through the generic new-object command flow, adding checks specific to
 * tickets. CanExecute hides the command unless the server offers both hotline-time calculation and
 * service-agreement search. ExecuteAsync refuses to start while the device is offline and
 * otherwise hands control to the base flow. During creation, the base flow calls back into
 * CreateInitializers and ConfigureInitializationParametersBuilderAsync. These supply ticket
 * initializers and stamp the suggested ticket type onto the builder.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    /// <summary>
    /// The attribute ties this handler to the command id declared below, so the id string must stay
    /// in sync with whatever issues the command.
    /// </summary>
    [HandlerForCommand(CommandId)]
    public class NewTicketCommandHandler : NewCommandHandler
    {
        public const string CommandId = "smartdesign.ticket.new";

        /// <summary>
        /// Some of these dependencies are also passed to the base constructor; they are kept here
        /// so the overrides below can use them directly.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWindowManager _windowManager;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ISession _session;


        public NewTicketCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService,
            INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository,
            IDataObjectRepository dataObjectRepository,
            IServerFeatureSet serverFeatureSet,
            IDeviceInfoProvider deviceInfoProvider,
            ISession session
        ) : base(
            objectTypeDefinitionRepository,
            availabilitySet,
            windowManager,
            coreDataObjectFactory,
            dataObjectInitializerFactory,
            recordNavigationFactory,
            navigationService,
            navigationHelper,
            scriptContextRepository,
            dataObjectRepository
        )
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _windowManager = windowManager;
            _serverFeatureSet = serverFeatureSet;
            _deviceInfoProvider = deviceInfoProvider;
            _session = session;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Both server features are required: if either is unavailable the result is
            // NotExecutable, and the base state is only consulted when both are present.
            if (!_serverFeatureSet.TicketHotlineTimesCalculationEndpoint.IsAvailable ||
                !_serverFeatureSet.TicketServiceAgreementSearch.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            return base.CanExecute();
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                // The window manager is cast to IDialogManager to show the error, so the injected
                // instance must implement that interface or the cast throws InvalidCastException.
                await ((IDialogManager)_windowManager).ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                // Returning here skips the base flow entirely, so no ticket object is created
                // while offline.
                return CommandResult.Failure;
            }
            return await base.ExecuteAsync(cancellationToken);
        }

        protected override IDataObjectInitializerCollection CreateInitializers(IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
        {
            // Definition.InAppId comes from the base handler's command definition and is forwarded
            // so the ticket initializers know which in-app entry started creation.
            return dataObjectInitializerFactory.CreateTicketInitializers(objectType, Definition.InAppId);
        }

        protected override Task<bool> ConfigureInitializationParametersBuilderAsync(DataObjectInitializationParametersBuilder initializationParametersBuilder, ObjectType objectType)
        {
            // Without a type definition no ticket type can be suggested, so the method reports
            // false instead of configuring the builder.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out IObjectTypeDefinition objectTypeDefinition))
            {
                return Task.FromResult(false);
            }

            SelectionValueListFieldType.SuggestedType suggestedTicketType = TicketUtils.FindTicketGwsType(_session, objectTypeDefinition);
            // Casting to object forces a plain reference check against null, bypassing any ==
            // operator that SuggestedType may overload.
            if ((object)suggestedTicketType == null)
            {
                return Task.FromResult(false);
            }

            // The suggested type's database value is read as a string and set as the xrm type,
            // which is the only parameter this override adds to the builder.
            initializationParametersBuilder.SetXrmType(suggestedTicketType.GetDatabaseValue<string>());
            return Task.FromResult(true);
        }
    }
}

/*
 * Handles the linked-ticket command on top of NewLinkedCommandHandler. CanExecute requires two
 * server features before deferring to the base check. ExecuteAsync stops with an error dialog when
 * the device has no server connection. The two overrides feed ticket initializers and an Xrm type
 * into the base creation flow. Both overrides step aside when the parameters name the plain
 * "smartdesign.ticket.new" command, leaving the base defaults in place.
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
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
	[HandlerForCommand("smartdesign.ticket.new_linked_ticket")]
	public class NewLinkedTicketCommandHandler : NewLinkedCommandHandler
	{
		/// <summary>
		/// These dependencies are also passed to the base constructor, but this class keeps its own
		/// references for use in the overrides.
		/// </summary>
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IWindowManager _windowManager;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
		private readonly ISession _session;

		public NewLinkedTicketCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
		                                     IAvailabilitySet availabilitySet, IWindowManager windowManager,
		                                     IDataObjectRepository dataObjectRepository,
		                                     ICommandHandlerFactory commandHandlerFactory,
		                                     IServerFeatureSet serverFeatureSet,
		                                     IDeviceInfoProvider deviceInfoProvider,
		                                     IDataObjectInitializerFactory dataObjectInitializerFactory, ISession session)
			: base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository,
			       commandHandlerFactory)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_windowManager = windowManager;
			_serverFeatureSet = serverFeatureSet;
			_deviceInfoProvider = deviceInfoProvider;
			_dataObjectInitializerFactory = dataObjectInitializerFactory;
			_session = session;
		}

		#region CommandHandlerBase implementation

		public override CommandCanExecuteState CanExecute()
		{
			// If either feature is missing, the command is disabled regardless of what the base
			// class would decide.
			if (!_serverFeatureSet.TicketHotlineTimesCalculationEndpoint.IsAvailable
			    || !_serverFeatureSet.TicketServiceAgreementSearch.IsAvailable)
			{
				return CommandCanExecuteState.NotExecutable;
				    // Server must support ticket hotline times calculation endpoint and ticket service agreement endpoint to be able to create linked ticket
			}

			return base.CanExecute();
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			// The connection is checked at run time rather than in CanExecute, so the user gets an
			// explanatory dialog instead of a silently disabled command.
			if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
			{
				await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);

				return CommandResult.Failure;
			}

			return await base.ExecuteAsync(cancellationToken);
		}

		#endregion

		#region NewLinkedCommandHandler overrides

		protected override IDataObjectInitializerCollection CreateCustomInitializers(ObjectType targetObjectType)
		{
			// When Parameters is null the comparison is false, so ticket initializers are still
			// created.
			if (Parameters?.NewCommandId == @"smartdesign.ticket.new")
				return null;

			// Ticket initializers are built from the target type and the command definition's
			// InAppId.
			return _dataObjectInitializerFactory.CreateTicketInitializers(targetObjectType, Definition.InAppId);
		}

		protected override void AddAdditionalInitializationParameters(DataObjectInitializationParametersBuilder parametersBuilder, ObjectType targetObjectType)
		{
			if (Parameters?.NewCommandId == @"smartdesign.ticket.new")
				return;

			IObjectTypeDefinition targetObjectTypeDefinition;
			// An unknown target type adds no Xrm type, and the object is still created.
			if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(targetObjectType, out targetObjectTypeDefinition))
				return;

			// When no GWS type is found, no Xrm type is set; otherwise its database value, read as
			// a string, becomes the Xrm type.
			SelectionValueListFieldType.SuggestedType ticketGwsType = TicketUtils.FindTicketGwsType(_session, targetObjectTypeDefinition);
			if (ticketGwsType != null)
				parametersBuilder.SetXrmType(ticketGwsType.GetDatabaseValue<string>());
		}

		#endregion
	}
}

/*
 * Shared base for commands that create a record of a subclass-chosen type linked to an event.
 * CanExecute enables the command only for an event source outside edit mode. ExecuteAsync stops
 * when there is no server connection and otherwise hands off to NewCommandHandler. Its hooks then
 * resolve the type by name, load the full source event and set it as direct ancestor, together
 * with the link definition chosen by the subclass attribute.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.Handler.New;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Event
{
    public abstract class NewLinkedEventRecordCommandHandlerBase : NewCommandHandler
    {
	    private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWindowManager _windowManager;
	    private readonly IDataObjectRepository _dataObjectRepository;
	    /// <summary>
	    /// Kept here because the NewCommandHandler constructor does not take it; only ExecuteAsync
	    /// reads it.
	    /// </summary>
	    private readonly IDeviceInfoProvider _deviceInfoProvider;

		protected abstract ObjectTypeName ObjectTypeName { get; }
        /// <summary>
        /// Selects which of the event's link definitions to the new type is used.
        /// </summary>
        protected abstract string LinkAttributeEventToRecord { get; }

        protected NewLinkedEventRecordCommandHandlerBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService, INavigationHelper navigationHelper, IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository, IDeviceInfoProvider deviceInfoProvider) : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory, dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper, scriptContextRepository, dataObjectRepository)
        {
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_windowManager = windowManager;
	        _dataObjectRepository = dataObjectRepository;
	        _deviceInfoProvider = deviceInfoProvider;
        }

		public override CommandCanExecuteState CanExecute()
        {
            var baseCanExecute = base.CanExecute();
            // A non-executable state from the base is passed through unchanged, so its result
            // takes precedence over the event checks below.
            if (baseCanExecute != CommandCanExecuteState.Executable)
            {
                return baseCanExecute;
            }

            // A null SourceForm yields a null mode, which is not Edit, so the command stays
            // enabled when no form is attached. An event shown in an Edit-mode form disables it.
            return ExecutionContext.TryGetSourceObject(out ICoreDataObject dataObject) && dataObject.ObjectType.Name == ObjectTypeNames.Event && ExecutionContext.SourceForm?.Mode != FormState.Edit
                ? CommandCanExecuteState.Executable
                : CommandCanExecuteState.NotExecutable;
        }

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // When offline, an error dialog is awaited and Failure is returned before the base
            // creation flow starts.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }
            return await base.ExecuteAsync(cancellationToken);
        }

        protected override ObjectType ResolveObjectTypeToCreate()
		{

			if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeName, out var result))
				return result;

			return null;
		}

        protected override async Task<bool> ConfigureInitializationParametersBuilderAsync(DataObjectInitializationParametersBuilder initializationParametersBuilder, ObjectType objectType)
        {
            // The source is fetched again, this time as a full accessor, so that the complete
            // event can be loaded. Returning false tells the base that the parameters could not be
            // configured.
            if (!ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor accessor))
            {
				return false;
            }

            var sourceEvent = await accessor.GetAsync(_dataObjectRepository);

            if (sourceEvent == null)
            {
                return false;
            }

            // With no matching link definition for this type and attribute, the builder is left
            // untouched and false is returned.
            if (!sourceEvent.Links.TryResolveAttributedLinkDefinition(objectType, LinkAttributeEventToRecord, null, null, out var resolvedLinkDefinition))
            {
                return false;
            }

            // The loaded event becomes the direct ancestor first. The link definition resolved
            // from that same event is then applied on the returned builder.
            initializationParametersBuilder.SetDirectAncestor(_dataObjectRepository, sourceEvent)
                                           .SetLinkDefinitionFromDirectAncestor(resolvedLinkDefinition);

            return true;
        }
    }
}

/*
 * Handles the new-opportunity command by reusing the generic NewCommandHandler flow and only
 * choosing which object type to create. It derives directly from NewCommandHandler rather than
 * from a shared base. It keeps its own reference to the object type repository, the same instance
 * passed to the base constructor. It looks up ObjectTypeNames.Opportunity on every
 * ResolveObjectTypeToCreate call, and adds no availability gate or initializer override.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    [HandlerForCommand("smartdesign.opportunity.new_opportunity")]
    public class NewOpportunityCommandHandler : NewCommandHandler
    {
        /// <summary>
        /// This is the same instance the constructor forwards to the base, and here it is used only
        /// for the Opportunity lookup.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public NewOpportunityCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService,
            INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper,
                scriptContextRepository,
                dataObjectRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override ObjectType ResolveObjectTypeToCreate()
        {
            // When no Opportunity type is defined, the method returns null instead of throwing.
            // How null is handled is left to the calling new-record flow.
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Opportunity, out var result))
                return result;

            return null;
        }
    }
}

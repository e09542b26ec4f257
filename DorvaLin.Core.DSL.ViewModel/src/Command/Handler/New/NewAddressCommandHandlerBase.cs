/*
 * Provides a base for "new record" command handlers that always create the Address object type,
 * looked up by name in the object type definition repository. Derived handlers inherit the rest of
 * the creation flow from NewCommandHandler; only this type lookup is fixed here.
 */
#region

using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.DomainEntity;

#endregion

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    public abstract class NewAddressCommandHandlerBase : NewCommandHandler
    {
        /// <summary>
        /// Kept alongside the copy handed to the base constructor so that ResolveObjectTypeToCreate
        /// can query it directly.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Every dependency is passed on to NewCommandHandler unchanged; only the type definition
        /// repository is also stored locally.
        /// </summary>
        protected NewAddressCommandHandlerBase(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService,
            INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository,
            IDataObjectRepository dataObjectRepository)
            : base(
                objectTypeDefinitionRepository,
                availabilitySet,
                windowManager,
                coreDataObjectFactory,
                dataObjectInitializerFactory,
                recordNavigationFactory,
                navigationService,
                navigationHelper,
                scriptContextRepository,
                dataObjectRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Returns the Address definition when TryGetObjectType finds it and null otherwise, so a
        /// missing definition is reported as a null result rather than an exception.
        /// </summary>
        protected override ObjectType ResolveObjectTypeToCreate()
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var objectTypeDefinition))
            {
                return objectTypeDefinition;
            }

            return null;
        }
    }
}

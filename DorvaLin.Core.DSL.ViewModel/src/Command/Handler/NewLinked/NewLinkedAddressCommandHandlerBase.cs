/*
 * Serves as the base for linked-creation handlers that always create an address. It overrides only
 * the object-type resolution and leaves the rest of the linked-creation flow to
 * NewLinkedCommandHandler.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    public abstract class NewLinkedAddressCommandHandlerBase : NewLinkedCommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;


        protected NewLinkedAddressCommandHandlerBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet,
            IWindowManager windowManager, IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override ObjectType ResolveObjectTypeToCreate()
        {
            // The type is looked up by the Address name; if the repository has no such type
            // registered, null is returned to the base flow.
            return _objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType objectType) ? objectType : null;
        }
    }
}

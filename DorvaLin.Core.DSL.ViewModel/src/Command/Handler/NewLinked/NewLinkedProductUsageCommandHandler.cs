/*
 * Specializes the generic new-linked handler for product usages by supplying the object type to
 * create; all dependencies go to the base constructor.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    [HandlerForCommand("smartdesign.productusage.menuitem_new_linked_productusage")]
    [HandlerForCommand("smartdesign.productusage.new_linked_productusage")]
    public sealed class NewLinkedProductUsageCommandHandler : NewLinkedCommandHandler
    {
        /// <summary>
        /// Kept here as well as passed to the base so ResolveObjectTypeToCreate can look up the
        /// type.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public NewLinkedProductUsageCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Looks the product-usage type up by name on each call; if the repository does not know
        /// it, null is returned instead of throwing.
        /// </summary>
        protected override ObjectType ResolveObjectTypeToCreate()
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.ProductUsage, out var objectType))
            {
                return objectType;
            }

            return null;
        }
    }
}

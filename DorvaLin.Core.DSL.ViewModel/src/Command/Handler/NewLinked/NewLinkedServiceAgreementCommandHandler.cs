/*
 * Specializes the generic new-linked handler for service agreements: the only override names the
 * object type to create, and construction just forwards the dependencies to the base.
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
    /// <summary>
    /// Unlike the product-usage handler it is not sealed and answers a single command id.
    /// </summary>
    [HandlerForCommand("smartdesign.serviceagreement.new_linked_serviceagreement")]
    public class NewLinkedServiceAgreementCommandHandler : NewLinkedCommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public NewLinkedServiceAgreementCommandHandler(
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
        /// Returns the service-agreement type from the repository, or null when no type of that
        /// name is registered.
        /// </summary>
        protected override ObjectType ResolveObjectTypeToCreate()
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.ServiceAgreement, out var objectType))
            {
                return objectType;
            }

            return null;
        }
    }
}

/*
 * Shared base for the document creation handlers that fixes the object type to create as Document,
 * while subclasses supply their own initializers. It keeps its own reference to the object type
 * repository, the same instance the constructor forwards to the NewCommandHandler base. It looks
 * up ObjectTypeNames.Document afresh on each ResolveObjectTypeToCreate call.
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
    public abstract class NewDocumentCommandHandlerBase : NewCommandHandler
    {
        /// <summary>
        /// This is the same repository passed to the base constructor, and here it is used only for
        /// the Document lookup.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        protected NewDocumentCommandHandlerBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService, INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper,
                scriptContextRepository, dataObjectRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override ObjectType ResolveObjectTypeToCreate()
        {
            // If the repository has no Document type, the method returns null rather than
            // throwing. How null is handled is up to the calling new-record flow.
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Document, out var result))
                return result;

            return null;
        }
    }
}

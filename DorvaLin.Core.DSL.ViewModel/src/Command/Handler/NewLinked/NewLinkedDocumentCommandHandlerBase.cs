/*
 * Specializes the new-linked flow so that, unless the parameters name an ObjectTypeToCreate, the
 * record to create is the Document object type looked up by name in the repository. It keeps its
 * own repository reference because the base class field is private.
 */
using DorvaLin.Core.Base.Availability;
using Models = DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    public abstract class NewLinkedDocumentCommandHandlerBase : NewLinkedCommandHandler
    {
        #region Fields

        private readonly Models.IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        
        #endregion

        #region Initialization

        protected NewLinkedDocumentCommandHandlerBase(Models.IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        #endregion
        
        #region Instance methods
        
        #region ObjectType
        
        /// <summary>
        /// Replaces the base resolution entirely, so the link search form and the delegated new
        /// handler are not consulted. If the repository has no Document type, null is returned,
        /// TryGetTargetObjectType fails and CanExecute reports NotExecutable.
        /// </summary>
        protected override ObjectType ResolveObjectTypeToCreate()
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Document, out ObjectType documentObjectType))
            {
                return documentObjectType;
            }

            return default(ObjectType);
        }
        
        #endregion
        
        #endregion
    }
}

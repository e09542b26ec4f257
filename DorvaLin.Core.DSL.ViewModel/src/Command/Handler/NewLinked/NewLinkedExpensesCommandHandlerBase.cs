/*
 * Specializes the new-linked flow to create Expenses records when the parameters name no
 * ObjectTypeToCreate. It can also gate the command on a feature that a subclass supplies. It keeps
 * its own repository reference because the base class field is private.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using Models = DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    public abstract class NewLinkedExpensesCommandHandlerBase : NewLinkedCommandHandler
    {
        #region Fields

        private readonly Models.IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        #endregion

        #region Properties

        /// <summary>
        /// Null means there is no feature gate; a subclass returns a feature to make the command
        /// depend on its availability.
        /// </summary>
        protected virtual IFeature Feature => null;

        #endregion

        #region Initialization

        protected NewLinkedExpensesCommandHandlerBase(Models.IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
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
        
        #region CommandHandler

        /// <summary>
        /// The feature is checked before any base check. Because the base ExecuteAsync calls
        /// CanExecute first, an unavailable feature also makes execution return Failure.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            IFeature feature = Feature;
            if (feature != null &&
                !feature.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            return base.CanExecute();
        }
        
        #endregion
        
        #region ObjectType

        /// <summary>
        /// Returns null when the repository has no Expenses type, which makes the command not
        /// executable.
        /// </summary>
        protected override ObjectType ResolveObjectTypeToCreate()
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Expenses, out ObjectType expensesObjectType))
            {
                return expensesObjectType;
            }

            return default(ObjectType);
        }

        #endregion
        
        #endregion
    }
}

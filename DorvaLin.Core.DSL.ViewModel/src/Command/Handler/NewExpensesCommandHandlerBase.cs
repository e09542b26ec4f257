/*
 * Shared base for handlers that create special expense records. It keeps the feature set for
 * subclasses and makes the initializers it builds carry the expense Type that each subclass
 * declares. Creation otherwise follows NewCommandHandler unchanged.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using static DorvaLin.Core.DSL.ViewModel.Data.Util.ExpensesUtil;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public abstract class NewExpensesCommandHandlerBase : NewCommandHandler
    {
        /// <summary>
        /// Kept for subclasses, which use it to check whether their expense variant is switched on.
        /// </summary>
        protected readonly IFeatureSet FeatureSet;
        /// <summary>
        /// Supplied by each concrete handler, such as LumpSum or PerDiem, and copied into the
        /// expenses initializer when a record is created.
        /// </summary>
        protected abstract Type Type { get; }

        protected NewExpensesCommandHandlerBase(INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet, IFeatureSet featureSet)
            : base(navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository,
                mainThreadDispatcher, windowManager, dataObjectInitializerFactory, availabilitySet)
        {
            FeatureSet = featureSet;
        }

        internal override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType,
            IFormViewModel sourceForm,
            ViewModel.Command.Parameter.NewCommandParameters parameters)
        {
            // set expense type that is set in subclasses
            return DataObjectInitializerFactory.CreateExpensesInitializers(objectType, sourceForm, 
                initialiser =>
                {
                    // Of the initializers handed to this callback, only a
                    // GwExpensesObjectInitializer gets the Type; any other initializer is left as
                    // it is.
                    if (initialiser is GwExpensesObjectInitializer expensesObjectInitializer)
                    {
                        expensesObjectInitializer.Type = this.Type;
                    }
                });
        }
    }
}

/*
 * Shared base for expense creation handlers. It resolves the Expenses object type, can gate the
 * command on a feature, and tags new records with an expense type. Subclasses supply Type and may
 * override Feature. CanExecute blocks the command when that feature exists but is unavailable, and
 * otherwise defers to NewCommandHandler. CreateInitializers requests the expenses initializer set
 * and passes a callback that hands Type to any initializer implementing
 * IExpensesObjectTypeInitializer.
 */
using System;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    public abstract class NewExpensesCommandHandlerBase : NewCommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// This is exposed to subclasses so each can choose which entry of the feature set gates
        /// its command.
        /// </summary>
        protected readonly IFeatureSet FeatureSet;

        protected abstract ExpensesType Type { get; }
        /// <summary>
        /// Null by default, which means no feature gate, so CanExecute goes straight to the base
        /// check.
        /// </summary>
        protected virtual IFeature Feature => null;

        protected NewExpensesCommandHandlerBase(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet,
            IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService, INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository,
            IFeatureSet featureSet)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper,
                scriptContextRepository, dataObjectRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            FeatureSet = featureSet;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Feature is read once into a local, so a computed override is evaluated only one time
            // per check.
            var feature = Feature;
            if (feature != null && !feature.IsAvailable)
                return CommandCanExecuteState.NotExecutable;

            return base.CanExecute();
        }

        protected override ObjectType ResolveObjectTypeToCreate()
        {
            // Returns null when the repository has no Expenses type.
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Expenses, out var result))
                return result;

            return null;
        }

        protected override IDataObjectInitializerCollection CreateInitializers(
            IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
        {
            return dataObjectInitializerFactory.CreateExpensesInitializers(objectType, Definition.InAppId, initializer =>
            {
                // Type is read inside the callback, so a computed Type, such as one derived from
                // the source form, is evaluated when initializers are configured. Initializers of
                // other kinds are passed over unchanged.
                if (initializer is IExpensesObjectTypeInitializer expensesInitializer)
                    expensesInitializer.SetType(Type);
            });
        }
    }
}

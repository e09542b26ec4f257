/*
 * Registers a handler for the distribution-list creation command that reuses the generic
 * new-record flow of NewCommandHandler and adds a single availability gate. The injected feature
 * set is stored and read again on every CanExecute call. When DistributionListCreation is not
 * available, the command reports NotExecutable; otherwise the base class decides.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    [HandlerForCommand("smartdesign.distribution.new")]
    public class NewDistributionListCommandHandler : NewCommandHandler
    {
        /// <summary>
        /// The constructor stores this alongside the dependencies forwarded to the base, and it is
        /// read only by the feature gate in CanExecute.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        public NewDistributionListCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService,
            INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository,
            IFeatureSet featureSet)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper,
                scriptContextRepository,
                dataObjectRepository)
        {
            _featureSet = featureSet;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // The feature check runs first, so an unavailable feature overrides whatever the base
            // would answer. The base check is reached only while the feature is on.
            if (!_featureSet.DistributionListCreation.IsAvailable)
                return CommandCanExecuteState.NotExecutable;

            return base.CanExecute();
        }
    }
}

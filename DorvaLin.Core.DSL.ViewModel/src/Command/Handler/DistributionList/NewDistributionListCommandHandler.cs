/*
 * Handles the command that creates a new distribution list. Apart from one extra licensing gate on
 * executability, all behaviour, including the base checks, is inherited from NewCommandHandler.
 * The constructor passes the shared dependencies through to the base and keeps only the feature
 * set for that gate.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Base.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    [HandlerForCommand("smartdesign.distribution.new")]
    public class NewDistributionListCommandHandler : NewCommandHandler
    {
        #region Private Attributes

        /// <summary>
        /// Read on every executability check, so the command follows the current licensing state
        /// rather than the state when the handler was built.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        #endregion
        /// <summary>
        /// Every dependency except featureSet is passed to the base unchanged and in the same
        /// order, so this handler must be built with the full base dependency set.
        /// </summary>
        public NewDistributionListCommandHandler(INavigationService navigationService, ICoreDataObjectFactory coreDataObjectFactory,
        IDataObjectRepository dataObjectRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
        IMainThreadDispatcher mainThreadDispatcher, IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory,
        IAvailabilitySet availabilitySet, IFeatureSet featureSet)
        : base(navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository, mainThreadDispatcher,
            windowManager, dataObjectInitializerFactory, availabilitySet)
        {
            _featureSet = featureSet;
        }

        /// <summary>
        /// Creation needs the distribution list feature licensed as well as the base checks; the
        /// feature is checked first so the base checks are skipped when it is missing.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Because IsAvailable is read on each call, the command turns on or off as soon as
            // feature availability changes.
            return _featureSet.DistributionListCreation.IsAvailable && base.IsExecutable(sourceForm, sourceWidget);
        }
    }
}

/*
 * Creates a new Expenses record typed as Travel, under either of the two command ids below. In
 * CanExecute the base reads Feature once: if the travel special-type feature reports unavailable,
 * the command is NotExecutable before the inherited checks run; otherwise those checks decide. On
 * creation, the base resolves the shared Expenses object type, and its initializer callback writes
 * Travel into each initializer that implements the expenses interface.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    /// <summary>
    /// One handler serves both backends, with a separate command id for each.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_travelexpenses")]
    [HandlerForCommand("tortavel.itdexpenses.new_travel_expenses")]
    public class NewExpensesTravelCommandHandler : NewExpensesCommandHandlerBase
    {
        /// <summary>
        /// This fixed type reaches the expenses initializer through the base class callback.
        /// </summary>
        protected override ExpensesType Type => ExpensesType.Travel;
        /// <summary>
        /// The command is disabled unless the travel special-type feature is available.
        /// </summary>
        protected override IFeature Feature => FeatureSet.ExpensesSpecialTypesTravel;

        /// <summary>
        /// Forwards all dependencies to the base unchanged. The Feature override reads
        /// ExpensesSpecialTypesTravel from the base's FeatureSet field on every CanExecute call, so
        /// featureSet must not be null. Nothing else is stored here.
        /// </summary>
        public NewExpensesTravelCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet,
            IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService, INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository,
            IFeatureSet featureSet)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper,
                scriptContextRepository, dataObjectRepository, featureSet)
        {
        }
    }
}

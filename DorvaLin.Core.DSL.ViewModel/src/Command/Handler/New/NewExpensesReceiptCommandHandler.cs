/*
 * Creates a new Expenses record typed as Receipt, under either of the two command ids below. The
 * base class resolves the shared Expenses object type and builds the expenses initializers, and
 * its callback reads Type, which here always returns Receipt. Because Feature stays null, the base
 * CanExecute skips the feature check and returns whatever the inherited NewCommandHandler checks
 * decide.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.Backend.Server;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    /// <summary>
    /// One handler serves both backends, with a separate command id for each.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_expenses")]
    [HandlerForCommand("tortavel.itdexpenses.new_receipt_expenses")]
    public class NewExpensesReceiptCommandHandler : NewExpensesCommandHandlerBase
    {
        /// <summary>
        /// Feature is not overridden, so receipt expenses have no feature gate; only the base
        /// checks apply.
        /// </summary>
        protected override ExpensesType Type => ExpensesType.Receipt;

        /// <summary>
        /// Passes every dependency to the base unchanged. The base keeps the object type repository
        /// for resolving Expenses and stores featureSet in FeatureSet, which this handler never
        /// reads because it does not override Feature. No state of its own is set here.
        /// </summary>
        public NewExpensesReceiptCommandHandler(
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

/*
 * Creates per diem expense records. The expense base does the work, while this class supplies the
 * PerDiem type and makes the command depend on its feature flag. The command is registered with an
 * online server constraint.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.Backend.Interface.Server;
using static DorvaLin.Core.DSL.ViewModel.Data.Util.ExpensesUtil;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.expenses.new_perdiemexpenses", ServerConstraint = ServerConstraint.Online)]
    public class NewExpensesPerDiemCommandHandler : NewExpensesCommandHandlerBase
    {
        /// <summary>
        /// Copied into the expenses initializer so the new record starts as a per diem expense.
        /// </summary>
        protected override Type Type => Type.PerDiem;

        /// <summary>
        /// Forwards all dependencies, including the feature set, to the expense base without
        /// keeping any of its own.
        /// </summary>
        public NewExpensesPerDiemCommandHandler(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet, IFeatureSet featureSet)
            : base(
                navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository,
                mainThreadDispatcher, windowManager, dataObjectInitializerFactory, availabilitySet, featureSet)
        { }

        /// <summary>
        /// The feature flag is checked first and &amp;&amp; short-circuits. When per diem expenses
        /// are unavailable, the base checks for a favorites list, an object type and CanCreate
        /// never run.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return FeatureSet.ExpensesSpecialTypesPerDiem.IsAvailable && base.IsExecutable(sourceForm, sourceWidget);
        }
    }
}

/*
 * Handles the generic new-expenses command on the Open backend. It picks the expense type from the
 * form the command was started from instead of fixing it. The base reads Type through
 * GetTypeFromSourceForm while building initializers, and availability is gated on the general
 * Expenses feature.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    /// <summary>
    /// The attribute's Backend property ties this registration to XrmBackend.Open.
    /// </summary>
    [HandlerForCommand("tortavel.itdexpenses.new_expenses", Backend = XrmBackend.Open)]
    public class NewExpensesCommandHandlerOpen : NewExpensesCommandHandlerBase
    {
        /// <summary>
        /// This is evaluated on every read, so it reflects the ExecutionContext current at that
        /// moment.
        /// </summary>
        protected override ExpensesType Type => GetTypeFromSourceForm();
        protected override IFeature Feature => FeatureSet.Expenses;

        public NewExpensesCommandHandlerOpen(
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

        private ExpensesType GetTypeFromSourceForm()
        {
            // Null-conditional access turns a missing source form or definition into a null id,
            // which falls to the default case. For example, starting from the per-diem link search
            // form gives PerDiem, while any unlisted form, or none at all, gives Receipt.
            switch (ExecutionContext.SourceForm?.Definition?.Id)
            {
                case "tortavel.itdexpenses.LumpSumExpensesLinkSearch":
                    return ExpensesType.LumpSum;
                case "tortavel.itdexpenses.PerDiemExpensesLinkSearch":
                    return ExpensesType.PerDiem;
                case "tortavel.itdexpenses.TravelExpensesLinkSearch":
                    return ExpensesType.Travel;
                default:
                    return ExpensesType.Receipt;
            }
        }
    }
}

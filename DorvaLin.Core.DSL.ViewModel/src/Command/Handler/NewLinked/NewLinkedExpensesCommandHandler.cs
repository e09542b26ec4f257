/*
 * Registers two command handlers that start a new expense record linked from another context, and
 * each tells its base class which "new" command id to use. The first picks that id from the
 * definition of the form the command was started from. The second, tied to the Gw backend by its
 * attribute, always uses one fixed id. Both constructors pass their dependencies unchanged to
 * their base classes.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    using NewLinked = DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked;

    [HandlerForCommand("tortavel.itdexpenses.new_linked")]
    public class NewLinkedExpensesCommandHandlerOpen : NewLinked.NewLinkedCommandHandler
    {
        /// <summary>
        /// Expression-bodied, so the id is worked out again on every read from the execution
        /// context current at that moment.
        /// </summary>
        protected override string NewCommandId => GetNewCommandIdFromLinkSearchForm();

        public NewLinkedExpensesCommandHandlerOpen(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository,
                commandHandlerFactory)
        {
        }

        private string GetNewCommandIdFromLinkSearchForm()
        {
            // A missing source form or definition makes this null, which falls to the receipt
            // default. For example, a PerDiemExpensesLinkSearch form gives new_per_diem_expenses,
            // and any unlisted form gives new_receipt_expenses.
            switch (ExecutionContext.SourceForm?.Definition?.Id)
            {
                case "tortavel.itdexpenses.LumpSumExpensesLinkSearch":
                    return "tortavel.itdexpenses.new_fixed_expenses";
                case "tortavel.itdexpenses.PerDiemExpensesLinkSearch":
                    return "tortavel.itdexpenses.new_per_diem_expenses";
                case "tortavel.itdexpenses.TravelExpensesLinkSearch":
                    return "tortavel.itdexpenses.new_travel_expenses";
                default:
                    return "tortavel.itdexpenses.new_receipt_expenses";
            }
        }
    }
    

    [HandlerForCommand("smartdesign.expenses.new_linked_expenses", Backend = XrmBackend.Gw)]
    public sealed class NewLinkedExpensesReceiptCommandHandlerGw : NewLinkedExpensesCommandHandlerBase
    {
        /// <summary>
        /// Constant id, so the source form plays no part in this handler.
        /// </summary>
        protected override string NewCommandId => "smartdesign.expenses.new_expenses";

        public NewLinkedExpensesReceiptCommandHandlerGw(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository,
                commandHandlerFactory)
        {
        }
    }
}

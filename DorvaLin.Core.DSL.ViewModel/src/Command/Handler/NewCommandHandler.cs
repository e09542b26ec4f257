/*
 * Concrete handler that gives the generic record creation flow of NewCommandHandlerBase to eleven
 * new-record commands, with NewCommandParameters as its parameter type. It adds no behavior of its
 * own, so availability checks, object type resolution, defaults and the edit form all come from
 * the base; NewExpensesCommandHandlerBase builds on this class.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Each attribute maps one command identifier to this handler. The object type to create comes
    /// from the command parameters or the source form, not from the identifier.
    /// </summary>
    [HandlerForCommand("smartdesign.base.new")]
    [HandlerForCommand("smartdesign.appointment.new")]
    [HandlerForCommand("smartdesign.opportunity.new_opportunity")]
    [HandlerForCommand("smartdesign.phonecall.new")]
    [HandlerForCommand("smartdesign.productusage.new")]
    [HandlerForCommand("smartdesign.project.new")]
    [HandlerForCommand("smartdesign.receipts.new")]
    [HandlerForCommand("smartdesign.serviceagreement.new")]
    [HandlerForCommand("smartdesign.task.new")]
    [HandlerForCommand("smartdesign.time.new")]
    [HandlerForCommand("smartdesign.todo.new")]
    public class NewCommandHandler : NewCommandHandlerBase<NewCommandParameters>
    {
        /// <summary>
        /// Only forwards the common creation dependencies to the base, in the base's order.
        /// </summary>
        public NewCommandHandler(INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet) : base(
                navigationService,
                coreDataObjectFactory,
                dataObjectRepository,
                objectTypeDefinitionRepository,
                mainThreadDispatcher,
                windowManager,
                dataObjectInitializerFactory,
                availabilitySet)
        { }
    }
}

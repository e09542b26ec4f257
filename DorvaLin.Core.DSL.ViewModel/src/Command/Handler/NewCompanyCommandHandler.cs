/*
 * Handles three "new company" commands by passing every dependency to an address handler base and
 * changing only which initializer collection a new record receives. The parameters and source form
 * still flow through the shared creation steps. When the record is built, the flow asks this class
 * for its initializers. The defaults those initializers apply are what differ from other address
 * records.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.DSL.ViewModel.Widget.SearchField;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;
using static DorvaLin.Core.DSL.ViewModel.VCard.NameFormatExtractorHelper;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// The customer and supplier variants run only when the server is online; the plain company
    /// command has no such constraint.
    /// </summary>
    [HandlerForCommand("smartdesign.address.new_company")]
    [HandlerForCommand("smartdesign.address.customer.new_customer_company", ServerConstraint = ServerConstraint.Online)]
    [HandlerForCommand("smartdesign.address.supplier.new_supplier_company", ServerConstraint = ServerConstraint.Online)]
    public class NewCompanyCommandHandler : NewAddressCommandHandlerBase
    {
        /// <summary>
        /// Adds no fields of its own and forwards every argument to the base in the order received.
        /// The business-card helper is the only dependency beyond the eight taken by the generic
        /// creation base.
        /// </summary>
        public NewCompanyCommandHandler(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet,
            ICreateAddressFromVCardHelper createAddressFromVCardHelper) : base(
                navigationService,
                coreDataObjectFactory,
                dataObjectRepository,
                objectTypeDefinitionRepository,
                mainThreadDispatcher,
                windowManager,
                dataObjectInitializerFactory,
                availabilitySet,
                createAddressFromVCardHelper)
        { }
        
        /// <summary>
        /// Uses company-specific initializers instead of the generic ones, so company defaults
        /// differ from other address records.
        /// </summary>
        internal override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewCommandParameters parameters)
        {
            // The parameters argument is not used here: company initializers are chosen from only
            // the object type and the source form, the same two inputs the generic factory call
            // receives. Initial field values and permission owners from the parameters are handed
            // over later, when the collection initializes the object.
            return DataObjectInitializerFactory.CreateCompanyInitializers(objectType, sourceForm);
        }
    }
}

/*
 * Handles the new contact commands, including the customer and supplier variants, on top of the
 * address creation base. Its only change is to use the contact-specific set of data object
 * initializers. Everything else, including the use of the vCard helper passed to the base, happens
 * there.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.VCard;
using LorleRix.Backend.Interface.Server;
using static DorvaLin.Core.DSL.ViewModel.VCard.NameFormatExtractorHelper;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// The customer and supplier variants carry an online server constraint, while the plain new
    /// contact command has none.
    /// </summary>
    [HandlerForCommand("smartdesign.address.new_contact")]
    [HandlerForCommand("smartdesign.address.customer.new_customer_contact", ServerConstraint = ServerConstraint.Online)]
    [HandlerForCommand("smartdesign.address.supplier.new_supplier_contact", ServerConstraint = ServerConstraint.Online)]
    public class NewContactCommandHandler : NewAddressCommandHandlerBase
    {
        /// <summary>
        /// Forwards the common creation dependencies plus the vCard address helper to the address
        /// base, without storing anything itself.
        /// </summary>
        public NewContactCommandHandler(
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
        /// Uses the contact initializers for the resolved object type and source form. The command
        /// parameters are not passed to the factory, so they cannot affect which initializers are
        /// built.
        /// </summary>
        internal override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateContactInitializers(objectType, sourceForm);
        }
    }
}

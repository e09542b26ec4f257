/*
 * Registers one handler for four single-contact creation commands, the employee one among them,
 * and reuses the shared new-address handler base for the whole flow. The constructor forwards all
 * ten injected services to the base unchanged. The only override picks contact initializers rather
 * than the company or contact-person ones used by the other handlers here.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    /// <summary>
    /// The customer, supplier and employee variants all resolve to this same class, so none of them
    /// gets different initializers here. Any difference has to come from Definition or the
    /// execution context.
    /// </summary>
    [HandlerForCommand( "smartdesign.address.new_contact" )]
    [HandlerForCommand( "smartdesign.address.customer.new_customer_contact" )]
    [HandlerForCommand( "smartdesign.address.supplier.new_supplier_contact" )]
    [HandlerForCommand( "smartdesign.address.employee.new" )]
    public class NewAddressSingleContactCommandHandler : NewAddressCommandHandlerBase
    {
        public NewAddressSingleContactCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService,
            INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository,
            IDataObjectRepository dataObjectRepository )
            : base( objectTypeDefinitionRepository,
                    availabilitySet,
                    windowManager,
                    coreDataObjectFactory,
                    dataObjectInitializerFactory,
                    recordNavigationFactory,
                    navigationService,
                    navigationHelper,
                    scriptContextRepository,
                    dataObjectRepository )
        {
        }

        /// <summary>
        /// Returns contact initializers for the given object type and this handler's
        /// Definition.InAppId. Unlike the contact-person handler, it involves no company object.
        /// </summary>
        protected override IDataObjectInitializerCollection CreateInitializers( IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType )
        {
            return dataObjectInitializerFactory.CreateContactInitializers( objectType, Definition.InAppId );
        }
    }
}

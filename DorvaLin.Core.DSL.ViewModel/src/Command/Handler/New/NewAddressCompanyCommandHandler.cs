/*
 * Registers one handler for three company-creation commands and reuses the shared new-address
 * handler base for everything except the initializers. The constructor passes all ten injected
 * services straight to that base. The single override decides how a newly created record is
 * pre-filled: with company initializers for the object type it is given.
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
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    /// <summary>
    /// All three command ids resolve to this same class. Any difference between them therefore has
    /// to come from Definition or the execution context rather than from this code.
    /// </summary>
    [HandlerForCommand( "smartdesign.address.new_company" )]
    [HandlerForCommand( "smartdesign.address.customer.new_customer_company" )]
    [HandlerForCommand( "smartdesign.address.supplier.new_supplier_company" )]
    public class NewAddressCompanyCommandHandler : NewAddressCommandHandlerBase
    {
        public NewAddressCompanyCommandHandler(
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
        /// Overrides the base hook that builds initializers. The result depends only on objectType
        /// and this handler's Definition.InAppId, so the same type can yield a different set when
        /// InAppId differs.
        /// </summary>
        protected override IDataObjectInitializerCollection CreateInitializers( IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType )
        {
            return dataObjectInitializerFactory.CreateCompanyInitializers( objectType, Definition.InAppId );
        }
    }
}

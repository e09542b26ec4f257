/*
 * Binds TortaVel's implementations into the IOC container and sets up static product state.
 * RegisterProductComponents pairs each core interface with a TortaVel or Open class through
 * RegisterSingletonLazy: configuration first, then backend, widget factories, strings, app info,
 * and the backend query, link, permission, text, date and distribution-list handlers.
 * InitializeProductStaticComponents installs the TortaVel theme. It then points the static
 * ObjectTypeNames and FieldNames at one shared names repository.
 */
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature.DataProvider.Products;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Theming;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.QueryFilter;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.LegacySync;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.TortaVel.Configuration;
using DorvaLin.CrossApp.TortaVel.Modules.Widgets;
using DorvaLin.CrossApp.TortaVel.Strings;
using LorleRix.Backend;
using LorleRix.Backend.Server.Configuration;
using LorleRix.Backend.Services.DependentObjects;
using LorleRix.Backend.Services.Dates;
using LorleRix.Backend.Services.DistributionLists;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Services.Permission;
using LorleRix.Backend.Services.Querying;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Services.Text;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.TortaVel
{
    /// <summary>
    /// InversionOfControl-Registrierung für alle produktspezifischen Komponenten von TortaVel.
    /// </summary>
    public class TortaVelServiceRegistry : ServiceRegistry
    {
        /// <summary>
        /// Holds no state of its own and only forwards the platform registry to the base class.
        /// </summary>
        public TortaVelServiceRegistry(IPlatformServiceRegistry platformServiceRegistry)
            : base(platformServiceRegistry)
        {
        }

        /// <summary>
        /// TortaVelAppConfiguration and TortaVelObjectTypeNameConfiguration take an IFeatureSet in
        /// their constructors, so an IFeatureSet must be obtainable when either is first built.
        /// </summary>
        protected override void RegisterProductComponents()
        {
            // Produktspezifische Konfigurationsklasse
            IOC.RegisterSingletonLazy<IProductConfiguration, TortaVelProductConfiguration>();
            IOC.RegisterSingletonLazy<ILoginConfiguration, TortaVelLoginConfiguration>();
            IOC.RegisterSingletonLazy<IAppConfiguration, TortaVelAppConfiguration>();
            IOC.RegisterSingletonLazy<IObjectTypeNameConfiguration, TortaVelObjectTypeNameConfiguration>();
            IOC.RegisterSingletonLazy<IOAuthConfiguration, TortaVelOAuthConfiguration>();

            // Backend
            IOC.RegisterSingletonLazy<IOnlineBackend, OpenBackend>();
            // Requests for IBackend get CombinedBackend, while OpenBackend is reached only through
            // IOnlineBackend. Swapping either line changes which object each group of callers
            // receives.
            IOC.RegisterSingletonLazy<IBackend, CombinedBackend>();

            IOC.RegisterSingletonLazy<IServerConfiguration, TortaVelServerConfiguration>();

            IOC.RegisterSingletonLazy<IDataObjectInitializerFactory, TortaVelDataObjectInitializerFactory>();

            IOC.RegisterSingletonLazy<IDialedPhoneCallFactory, TortaVelDialedPhoneCallFactory>();

            // TortaVelCockpitSectionProvider serves both as the cockpit section provider and as
            // the time-frame sync info provider, so a change to it affects both roles.
            IOC.RegisterSingletonLazy<ICockpitSectionProvider, TortaVelCockpitSectionProvider>();
            IOC.RegisterSingletonLazy<ITimeFrameSyncInfoProvider, TortaVelCockpitSectionProvider>();
            IOC.RegisterSingletonLazy<IPermissionWidgetViewModelFactory, TortaVelPermissionWidgetViewModelFactory>();
            // The factory's constructor needs IConditionHandlerRepository,
            // IFieldWidgetViewModelFactory and IToolbarItemViewModelFactory, so these must be
            // resolvable when IWidgetViewModelFactory is first requested.
            IOC.RegisterSingletonLazy<IWidgetViewModelFactory, TortaVelWidgetViewModelFactory>();

            IOC.RegisterSingletonLazy<IAppSpecificStrings, AppSpecificStringsTortaVel>();
            // TortaVelAppInfoProvider needs an IPlatformProvider in its constructor.
            IOC.RegisterSingletonLazy<IAppInfoProvider, TortaVelAppInfoProvider>();
            IOC.RegisterSingletonLazy<IProductProvider, TortaVelProductProvider>();
            // From here on, query, serializer, linking, hierarchy, download, field-name and
            // backend handler interfaces are bound to their Open implementations from the backend
            // library.
            IOC.RegisterSingletonLazy<IQueryModifierService, OpenQueryModifierService>();
            IOC.RegisterSingletonLazy<ITeamFilterSerializer, OpenTeamFilterSerializer>();
            IOC.RegisterSingletonLazy<IOpportunityPositionHelper, OpportunityPositionHelperOpen>();
            IOC.RegisterSingletonLazy<ISpecialLinkDefinitionProvider, OpenSpecialLinkDefinitionProvider>();
            IOC.RegisterSingletonLazy<ISpecialHierarchyProvider, OpenSpecialHierarchyProvider>();
            IOC.RegisterSingletonLazy<ILinkListGroupedByRolesBlacklistRepository, OpenLinkListGroupedByRolesBlacklistRepository>();
            IOC.RegisterSingletonLazy<IDownloadStrategyRepository, OpenDownloadStrategyRepository>();
            IOC.RegisterSingletonLazy<IServerFieldNameProvider, OpenServerFieldNameProvider>();
            IOC.RegisterSingletonLazy<IQueryFilterFactory, OpenQueryFilterFactory>();
            IOC.RegisterSingletonLazy<IBackendLinkHandler, OpenBackendLinkHandler>();
            IOC.RegisterSingletonLazy<IBackendPermissionHandler, OpenBackendPermissionHandler>();
            IOC.RegisterSingletonLazy<IBackendDependentObjectHandler, OpenBackendDependentObjectHandler>();
            IOC.RegisterSingletonLazy<IBackendTextFieldHandler, OpenBackendTextFieldHandler>();
            IOC.RegisterSingletonLazy<IBackendDateTimeHandler, OpenBackendDateTimeHandler>();
            IOC.RegisterSingletonLazy<IBackendQueryHandler, OpenBackendQueryHandler>();
            IOC.RegisterSingletonLazy<IBackendDistributionListHandler, OpenBackendDistributionListHandler>();
        }

        protected override void InitializeProductStaticComponents()
        {
            // TortaVelTheme changes only DefaultHeaderColor and inherits everything else from
            // ThemeBase.
            Theme.Initialize<TortaVelTheme>();
            // A single instance is assigned to both static properties, so object type names and
            // field names resolve through the same repository object.
            var productSpecificNamesRepository = new OpenProductSpecificNamesRepository();
            ObjectTypeNames.ProductSpecificNamesRepository = productSpecificNamesRepository;
            FieldNames.ProductSpecificNamesRepository = productSpecificNamesRepository;
        }
    }
}

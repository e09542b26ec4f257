/*
 * Registers this product's implementations with the IOC container and sets static state shared
 * across the process. Every registration in RegisterProductComponents goes through
 * RegisterSingletonLazy, mapping an interface to a product type. The configuration classes
 * registered here take constructor arguments the container must be able to supply.
 * GwAppConfiguration and GwObjectTypeNameConfiguration need IFeatureSet, and GwWebConfiguration
 * needs ISession. InitializeProductStaticComponents installs the theme and a names repository
 * through static members.
 */
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Base.Feature.DataProvider.Products;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Theming;
using DorvaLin.Core.Framework.Data.QueryFilter;
using DorvaLin.Core.Storage.LegacySync;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Backend;
using DorvaLin.CrossApp.Core.Configuration;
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
using LorleRix.Backend.Services.Recurrences;
using LorleRix.Backend.Services.Text;
using LorleRix.Backend.Services.Users;
using DorvaLin.CrossApp.gW.Strings;
using DorvaLin.CrossApp.gW.Configuration;
using LorleRix.DomainEntity;
using DorvaLin.CrossApp.gW.Modules.Widgets;

namespace DorvaLin.CrossApp.gW
{
    public class GwServiceRegistry : ServiceRegistry
    {
        public GwServiceRegistry(IPlatformServiceRegistry platformServiceRegistry) : base(platformServiceRegistry)
        {
        }

        /// <summary>
        /// Each mapping binds one interface to one product class. Registering another class for the
        /// same interface here changes which implementation consumers of that interface receive.
        /// </summary>
        protected override void RegisterProductComponents()
        {
            IOC.RegisterSingletonLazy<IProductConfiguration, GwProductConfiguration>();
            IOC.RegisterSingletonLazy<ILoginConfiguration, GwLoginConfiguration>();
            IOC.RegisterSingletonLazy<IAppConfiguration, GwAppConfiguration>();
            IOC.RegisterSingletonLazy<IObjectTypeNameConfiguration, GwObjectTypeNameConfiguration>();
            // The qualified name pins the exact interface that GwWebConfiguration implements.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Configuration.IWebConfiguration, GwWebConfiguration>();

            // IOnlineBackend and IBackend are bound to different classes, so code asking for one
            // of them gets a different object than code asking for the other.
            IOC.RegisterSingletonLazy<IOnlineBackend, GwBackend>();
            IOC.RegisterSingletonLazy<IBackend, CombinedBackendWithGwReportsDecorator>();

            IOC.RegisterSingletonLazy<IServerConfiguration, GwServerConfiguration>();

            // Data
            IOC.RegisterSingletonLazy<IDataObjectInitializerFactory, GwDataObjectInitializerFactory>();

            // Cockpit
            IOC.RegisterSingletonLazy<ICockpitSectionProvider, GwCockpitSectionProvider>();

            // Phone call
            IOC.RegisterSingletonLazy<IDialedPhoneCallFactory, GwDialedPhoneCallFactory>();

            // GwCockpitSectionProvider is bound a second time, here for
            // ITimeFrameSyncInfoProvider, as its own mapping beside the ICockpitSectionProvider
            // one.
            IOC.RegisterSingletonLazy<ITimeFrameSyncInfoProvider, GwCockpitSectionProvider>();

            // Permission
            IOC.RegisterSingletonLazy<IPermissionWidgetViewModelFactory, GwPermissionWidgetViewModelFactory>();

            // Widgets
            IOC.RegisterSingletonLazy<IWidgetViewModelTypeResolver, GwWidgetViewModelTypeResolver>();

            // Calendar
            IOC.RegisterSingletonLazy<ICalendarDataSourceFactory, GwCalendarDataSourceFactory>();

            // Strings
            IOC.RegisterSingletonLazy<IAppSpecificStrings, AppSpecificStringsGw>();

            // AppInfo
            IOC.RegisterSingletonLazy<IAppInfoProvider, GwAppInfoProvider>();

            // Maps the product data provider interface to this product's implementation.
            IOC.RegisterSingletonLazy<IProductProvider, GwProductProvider>();

            // Query filter
            IOC.RegisterSingletonLazy<IQueryModifierService, GwQueryModifierService>();
            // Team filter serialization sits beside the query modifier service as part of query
            // filtering.
            IOC.RegisterSingletonLazy<ITeamFilterSerializer, GwTeamFilterSerializer>();

            // Position helpers for opportunities and receipts, and the provider of special link
            // definitions.
            IOC.RegisterSingletonLazy<IOpportunityPositionHelper, OpportunityPositionHelperGw>();
            IOC.RegisterSingletonLazy<IReceiptPositionHelper, ReceiptPositionHelper>();
            IOC.RegisterSingletonLazy<ISpecialLinkDefinitionProvider, GwSpecialLinkDefinitionProvider>();

            // Hierarchy and role-grouped link list support.
            IOC.RegisterSingletonLazy<ISpecialHierarchyProvider, GwSpecialHierarchyProvider>();
            IOC.RegisterSingletonLazy<ILinkListGroupedByRolesBlacklistRepository, GwLinkListGroupedByRolesBlacklistRepository>();

            IOC.RegisterSingletonLazy<IQueryFilterFactory, GwQueryFilterFactory>();

            // One handler per backend concern: links, permissions, dependent objects, text fields,
            // dates, queries, distribution lists, recurrences and user fields.
            IOC.RegisterSingletonLazy<IBackendLinkHandler, GwBackendLinkHandler>();
            IOC.RegisterSingletonLazy<IBackendPermissionHandler, GwBackendPermissionHandler>();
            IOC.RegisterSingletonLazy<IBackendDependentObjectHandler, GwBackendDependentObjectHandler>();
            IOC.RegisterSingletonLazy<IBackendTextFieldHandler, GwBackendTextFieldHandler>();
            IOC.RegisterSingletonLazy<IBackendDateTimeHandler, GwBackendDateTimeHandler>();
            IOC.RegisterSingletonLazy<IBackendQueryHandler, GwBackendQueryHandler>();
            IOC.RegisterSingletonLazy<IBackendDistributionListHandler, GwBackendDistributionListHandler>();
            IOC.RegisterSingletonLazy<IBackendRecurrenceHandler, GwBackendRecurrenceHandler>();
            IOC.RegisterSingletonLazy<IBackendUserFieldHandler, GwBackendUserFieldHandler>();
        }

        /// <summary>
        /// Sets static, process-wide state rather than container registrations, so everything that
        /// reads these statics afterwards sees the values set here.
        /// </summary>
        protected override void InitializeProductStaticComponents()
        {
            // Installs GWTheme, whose only change from the base theme is the header color.
            Theme.Initialize<GWTheme>();

            // A single repository instance is shared by object type names and field names.
            var productSpecificNamesRepository = new GwProductSpecificNamesRepository();

            // Static assignments: the repository applies to every later lookup through
            // ObjectTypeNames and FieldNames in the process.
            ObjectTypeNames.ProductSpecificNamesRepository = productSpecificNamesRepository;
            FieldNames.ProductSpecificNamesRepository = productSpecificNamesRepository;
        }
    }
}

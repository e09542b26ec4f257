using System;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Lifecycle;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using VelreRa.Storage;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The newer shell's registrations as the start joins them: ServiceRegistry's shared ones, a
    /// platform part of the test's own (the Android parts don't build yet) and a product part.
    /// </summary>
    [Collection("IOC")]
    public class ServiceRegistryTests
    {
        [Fact]
        public void ServiceRegistryInitializeResolvesTheServicesTheStartNeeds()
        {
            // CrossApplication.Construct runs ServiceRegistry.Initialize (shared, platform, product), then
            // builds the app view model and the application from the container.
            var app = CrossApplication.Construct(new GwProduct.TestProductRegistry(new TestPlatformRegistry()));

            Assert.NotNull(app.ViewModel);
            // What the start and a session's start resolve next: the stored session, the endpoint of a
            // login, the one session holder behind ISession, the lifecycle handlers, a session with all
            // its services and the framework's start.
            Assert.IsType<AppSessionRepository>(IOC.Resolve<IAppSessionRepository>());
            Assert.IsType<SessionEndpointResolver>(IOC.Resolve<ISessionEndpointResolver>());
            Assert.Same(IOC.Resolve<ISessionHolder>(), IOC.Resolve<DorvaLin.Core.Base.Session.ISession>());
            Assert.IsType<ApplicationLifecycleService>(IOC.Resolve<IApplicationLifecycleService>());
            // The widget view model factory takes the toolbar item factory.
            Assert.IsType<DorvaLin.Core.DSL.ViewModel.Widget.Header.ToolbarItemViewModelFactory>(IOC.Resolve<DorvaLin.Core.DSL.ViewModel.Widget.Header.IToolbarItemViewModelFactory>());
            var endpoint = new SessionEndpoint("crm.example", new Uri("https://crm.example/genesisrest.svc/"), null);
            var authentication = new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthentication(new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthenticationData("anna", "secret"));
            Assert.IsType<AppSession>(IOC.Resolve<IAppSessionFactory>().Create("session", true, endpoint, authentication, new DorvaLin.CrossApp.Core.Session.Security.NoSessionSecurity(), null));
            Assert.NotNull(IOC.Construct<DorvaLin.Core.Framework.Initialization.FrameworkInitializer>());
        }

        /// <summary>
        /// The platform's part: the device services the start hands on answer as a device without them.
        /// </summary>
        private class TestPlatformRegistry : IPlatformServiceRegistry
        {
            public Assembly CoreAssembly => typeof(TestPlatformRegistry).Assembly;

            public Assembly ProductAssembly => typeof(TestPlatformRegistry).Assembly;

            public Type StorageProviderType => typeof(RegistryStorageProvider);

            public void Initialize()
            {
                IOC.RegisterSingleton<IMainThreadDispatcher>(new ImmediateDispatcher());
                IOC.RegisterSingleton(Absent<IDialogManager>());
                IOC.RegisterSingleton(Absent<ISystemServices>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Interface.DeviceInfo.IDeviceInfoProvider>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Pages.Controls.ICrossAppControlFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Controls.ICrossControlFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Backend.Http.Client.INativeHttpClientHandlerFactory>());
                IOC.RegisterSingleton<LorleRix.Backend.Rest.IProductKeyProvider>(new LorleRix.Backend.Rest.StaticProductKeyProvider("GENERAL", "DEVICE", "2.1"));
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Storage.IValueStorage>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Storage.ISecureStorage>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Backend.INetworkStateProvider>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Backend.IServerReachabilityObserver>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.FilePicking.ICrossFilePicker>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.MediaPicking.IMediaPicker>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.IMessagingService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.PhoneCall.IPhoneCallService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Interface.IDeviceDependentSizeCalculator>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Interface.IResolutionDependentIconNameProvider>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Imaging.ICrossImageLoader>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.IMapService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Scripting.IScriptFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Feature.DataProvider.Platforms.IPlatformProvider>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.ImageScaling.IImageManipulationService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.IGeoLocationService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Storage.Files.Document.Strategy.IDocumentCheckoutStorageStrategy>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Widget.Document.IDocumentFileEditStrategy>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.WebApp.Styling.IWebAppPlatformStyleProvider>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.WebApp.Dialog.IWebAppDialogManager>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.IPlatformAddressBookHandler>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut.IDesktopShortcutService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Watch.Connectivity.IWatchConnection>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture.IBusinessCardCaptureService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification.ICallerIdentificationService>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Web.Hosting.Server.IWebServerListenerFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security.IWebServerSecurityProvider>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Cryptography.ICrossKeyPairGenerator>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Features.Documents.ICrossDocumentFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad.ICrossSignaturePadControlFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Session.Authentication.OAuth.IOAuthWebAuthenticator>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Services.IBiometricsService>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Configuration.IOAuthConfiguration>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Devices.Barcode.IBarcodeScanner>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Devices.Nfc.INfcReader>());
            }

            public void OnServicesRegistered()
            {
            }
        }

        private sealed class RegistryStorageProvider : TempStorageProvider
        {
            public RegistryStorageProvider() : base(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N")))
            {
            }
        }

        private static T Absent<T>() where T : class => DispatchProxy.Create<T, CrossAppStartTests.AbsentService>();
    }
}

namespace DorvaLin.Tests.GwProduct
{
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
    using DorvaLin.CrossApp.gW;
    using DorvaLin.CrossApp.gW.Strings;
    using DorvaLin.CrossApp.gW.Configuration;
    using LorleRix.DomainEntity;
    using AppInfoProvider = DorvaLin.Core.DSL.ViewModel.Service.AppInfoProvider;

    /// <summary>
    /// The gW product's part as GwServiceRegistry makes it, until 022's registry builds: its registrations
    /// less the permission widget factory and widget type resolver (017 not in yet) and the internal app
    /// info provider (one of the test's own).
    /// </summary>
    internal class TestProductRegistry : DorvaLin.CrossApp.Core.ServiceRegistry
    {
        public TestProductRegistry(IPlatformServiceRegistry platformServiceRegistry) : base(platformServiceRegistry)
        {
        }

        protected override void InitializeProductStaticComponents()
        {
            var productSpecificNamesRepository = new GwProductSpecificNamesRepository();
            ObjectTypeNames.ProductSpecificNamesRepository = productSpecificNamesRepository;
            FieldNames.ProductSpecificNamesRepository = productSpecificNamesRepository;
        }

        protected override void RegisterProductComponents()
        {
            // Every registration here is lazy, so a type is only built when first resolved and
            // registration order does not force construction order.
            IOC.RegisterSingletonLazy<IProductConfiguration, GwProductConfiguration>();
            IOC.RegisterSingletonLazy<ILoginConfiguration, GwLoginConfiguration>();
            IOC.RegisterSingletonLazy<IAppConfiguration, GwAppConfiguration>();
            IOC.RegisterSingletonLazy<IObjectTypeNameConfiguration, GwObjectTypeNameConfiguration>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Configuration.IWebConfiguration, GwWebConfiguration>();

            // The online backend is registered on its own interface so the decorator registered
            // for IBackend below can be resolved separately from it.
            IOC.RegisterSingletonLazy<IOnlineBackend, GwBackend>();
            IOC.RegisterSingletonLazy<IBackend, CombinedBackendWithGwReportsDecorator>();

            IOC.RegisterSingletonLazy<IServerConfiguration, GwServerConfiguration>();

            // Data
            IOC.RegisterSingletonLazy<IDataObjectInitializerFactory, GwDataObjectInitializerFactory>();

            // Cockpit
            IOC.RegisterSingletonLazy<ICockpitSectionProvider, GwCockpitSectionProvider>();

            // Phone call
            IOC.RegisterSingletonLazy<IDialedPhoneCallFactory, GwDialedPhoneCallFactory>();

            // The cockpit section provider is registered a second time here, because the same type
            // also supplies the time-frame sync information.
            IOC.RegisterSingletonLazy<ITimeFrameSyncInfoProvider, GwCockpitSectionProvider>();

            // Permission

            // Widgets

            // Calendar
            IOC.RegisterSingletonLazy<ICalendarDataSourceFactory, GwCalendarDataSourceFactory>();

            // Strings
            IOC.RegisterSingletonLazy<IAppSpecificStrings, AppSpecificStringsGw>();

            // AppInfo

            IOC.RegisterSingletonLazy<IProductProvider, GwProductProvider>();

            // Query filter
            IOC.RegisterSingletonLazy<IQueryModifierService, GwQueryModifierService>();
            IOC.RegisterSingletonLazy<ITeamFilterSerializer, GwTeamFilterSerializer>();

            IOC.RegisterSingletonLazy<IOpportunityPositionHelper, OpportunityPositionHelperGw>();
            // This is the only helper in this block without the product prefix, so the shared
            // implementation is used as is.
            IOC.RegisterSingletonLazy<IReceiptPositionHelper, ReceiptPositionHelper>();
            IOC.RegisterSingletonLazy<ISpecialLinkDefinitionProvider, GwSpecialLinkDefinitionProvider>();

            IOC.RegisterSingletonLazy<ISpecialHierarchyProvider, GwSpecialHierarchyProvider>();
            IOC.RegisterSingletonLazy<ILinkListGroupedByRolesBlacklistRepository, GwLinkListGroupedByRolesBlacklistRepository>();

            IOC.RegisterSingletonLazy<IQueryFilterFactory, GwQueryFilterFactory>();

            IOC.RegisterSingletonLazy<IBackendLinkHandler, GwBackendLinkHandler>();
            IOC.RegisterSingletonLazy<IBackendPermissionHandler, GwBackendPermissionHandler>();
            IOC.RegisterSingletonLazy<IBackendDependentObjectHandler, GwBackendDependentObjectHandler>();
            IOC.RegisterSingletonLazy<IBackendTextFieldHandler, GwBackendTextFieldHandler>();
            IOC.RegisterSingletonLazy<IBackendDateTimeHandler, GwBackendDateTimeHandler>();
            IOC.RegisterSingletonLazy<IBackendQueryHandler, GwBackendQueryHandler>();
            IOC.RegisterSingletonLazy<IBackendDistributionListHandler, GwBackendDistributionListHandler>();
            IOC.RegisterSingletonLazy<IBackendRecurrenceHandler, GwBackendRecurrenceHandler>();
            IOC.RegisterSingletonLazy<IBackendUserFieldHandler, GwBackendUserFieldHandler>();
            IOC.RegisterSingletonLazy<IAppInfoProvider, AppInfo>();
            // GwWidgetViewModelTypeResolver's base (017's WidgetViewModelTypeResolver) is not in the build yet.
            IOC.RegisterSingleton(System.Reflection.DispatchProxy.Create<IWidgetViewModelTypeResolver, CrossAppStartTests.AbsentService>());
        }

        private class AppInfo : AppInfoProvider
        {
            public override string Version => "1.0";

            public override string ProductInvariantVersion => "1.0";

            protected override string GitHash => "test";
        }
    }
}

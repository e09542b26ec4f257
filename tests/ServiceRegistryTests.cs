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
    /// platform part of the test's own (until 010's PlatformServiceRegistry builds) and the gW product's
    /// GwServiceRegistry.
    /// </summary>
    [Collection("IOC")]
    public class ServiceRegistryTests
    {
        [Fact]
        public void ServiceRegistryInitializeResolvesTheServicesTheStartNeeds()
        {
            // CrossApplication.Construct runs ServiceRegistry.Initialize (shared, platform, product), then
            // builds the app view model and the application from the container.
            var app = CrossApplication.Construct(new DorvaLin.CrossApp.gW.GwServiceRegistry(new TestPlatformRegistry()));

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
            // The product's widgets: gW's own view models before the shared ones, then the app's settings screen.
            var typeResolver = IOC.Resolve<DorvaLin.Core.Framework.Widget.IWidgetViewModelTypeResolver>();
            Assert.Equal(typeof(DorvaLin.Core.DSL.ViewModel.Widget.List.GwBirthdayListViewModel), typeResolver.Resolve(new DorvaLin.Core.DSL.Model.Widget.Definition.List.BirthdayListDefinition()));
            Assert.Equal(typeof(DorvaLin.CrossApp.Core.Modules.Widgets.Settings.SettingsViewModel), typeResolver.Resolve(new DorvaLin.Core.DSL.Model.Widget.Definition.Settings.SettingsDefinition()));
            Assert.IsType<DorvaLin.Core.DSL.ViewModel.Widget.Permissions.GwPermissionWidgetViewModelFactory>(IOC.Resolve<DorvaLin.Core.DSL.ViewModel.Widget.Permissions.IPermissionWidgetViewModelFactory>());
        }

        /// <summary>
        /// What the running gW program builds through IOC beyond the start, with the shared and gW registries (the
        /// platform part is the test's own: a GwApplication started in this process would hold the Android stand-in's
        /// process-wide state for the host test): the activation of links, files and pushes, the lifecycle handlers,
        /// the web app widgets, the offline mark commands and the field action buttons.
        /// </summary>
        [Fact]
        public void TheGwRegistriesBuildWhatTheProgramConstructsBeyondTheStart()
        {
            CrossApplication.Construct(new DorvaLin.CrossApp.gW.GwServiceRegistry(new TestPlatformRegistry()));

            // CrossApplication builds its activation service on the first intent; the protocol handler service takes the task executor.
            Assert.NotNull(IOC.Construct<DorvaLin.CrossApp.Core.Services.Activation.IActivationService, DorvaLin.CrossApp.Core.Services.Activation.ActivationService>());
            Assert.IsType<TaskExecutor>(IOC.Resolve<ITaskExecutor>());
            // Every lifecycle handler is built: synchronization takes the resource synchronizer, the watch's the watch renderers.
            var lifecycle = (DorvaLin.Core.Framework.Common.Pluggable.Registry.CollectionRegistryBase<DorvaLin.CrossApp.Core.Lifecycle.ILifecycleHandler>)IOC.Resolve<IApplicationLifecycleService>();
            Assert.Contains(lifecycle.Items, handler => handler is DorvaLin.CrossApp.Core.Lifecycle.Handler.SynchronizationLifecycleHandler);
            Assert.Contains(lifecycle.Items, handler => handler is DorvaLin.CrossApp.Core.Lifecycle.Handler.WatchSynchronizationLifecycleHandler);
            // Web app widgets take the web app factory and its style provider; the offline commands the favorizing service;
            // the field action buttons the registered storage item repository.
            Assert.NotNull(IOC.Construct<DorvaLin.Core.DSL.ViewModel.Widget.Embedded.WebAppFrameViewModel>());
            Assert.NotNull(IOC.Construct<DorvaLin.Core.DSL.ViewModel.Command.Handler.OfflineUnmarkCommandHandler>());
            Assert.NotNull(IOC.Construct<DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler.DocumentBusinessCardPhotoActionButtonHandler>());
            // The contact persons and parents widgets as WidgetViewModelFactory builds them (record images through this version's
            // IImageProviders); the user field's selector as UserFieldViewModel builds it, with the field's parameters.
            Assert.NotNull(IOC.Construct<DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList.ContactPersonsListViewModel>());
            Assert.NotNull(IOC.Construct<DorvaLin.Core.DSL.ViewModel.Widget.Parents.PrimaryLinkedParentsListViewModel>());
            Assert.NotNull(IOC.Construct<DorvaLin.Core.DSL.ViewModel.Widget.Parents.LinkHierarchyViewModel>());
            var selectorParameters = new DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector.UserSelectorViewModel.UserSelectorParameters(null, null, new[] { 1 }, null, userId => { });
            Assert.NotNull(IOC.Resolve<DorvaLin.Core.Framework.Common.Pluggable.AppConstruct.IAppConstructFactory>().Create<DorvaLin.Core.Framework.Widget.WidgetViewModel,
                DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector.UserSelectorViewModel, DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector.UserSelectorViewModel.UserSelectorParameters>(selectorParameters));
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

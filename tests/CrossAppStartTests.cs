using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Lifecycle;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Login.Fragments;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Login.QrCode;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Services.CrashReporting;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;
using DorvaLin.CrossApp.Core.Session.Storage;
using DorvaLin.CrossApp.gW.Configuration;
using DorvaLin.CrossApp.gW.Strings;
using VelreRa.Storage;
using VelreRa.Util;
using Xunit;

// The tests share the static service container (IOC), so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvaLin.Tests
{
    /// <summary>
    /// The newer shell's start (CrossApplication with its app view model) on registrations of the
    /// test's own in place of the product and platform registries; the services the start only
    /// hands on (dialogs, dispatching, environment) answer as a device without them.
    /// </summary>
    [Collection("IOC")]
    public class CrossAppStartTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _crmServer;

        public CrossAppStartTests(CrmServerFixture crmServer)
        {
            _crmServer = crmServer;
        }

        [Fact]
        public async Task WithNoStoredSessionTheAppShowsTheLoginPageWithTheLoginChoices()
        {
            var app = CrossApplication.Construct(new StartRegistry());
            app.Start();

            var viewModel = app.ViewModel;
            LoginPage loginPage = null;
            for (var wait = 0; wait < 100 && loginPage == null; wait++)
            {
                await Task.Delay(50);
                loginPage = viewModel.CurrentPage as LoginPage;
            }

            Assert.NotNull(loginPage);
            Assert.False(viewModel.ProgressVisible);
            var choices = Assert.IsType<LoginTypeSelectionFragmentViewModel>(loginPage.CurrentFragment);
            // gW has no default server, so logon data leads to the custom server screen; its demo
            // login is offered beside it.
            Assert.Equal(new[] { Strings.LoginFragmentTypeSelectionLogonData }, choices.LoginCommands.Select(command => command.Label));
            Assert.True(choices.DemoLoginVisible);
        }

        [Fact]
        public async Task SessionRepositoryStoresASessionForTheNextStartButNotATemporaryOne()
        {
            ((IServiceRegistry)new StartRegistry()).Initialize();
            var parameterStorage = IOC.Resolve<IAppSessionParameterStorage>();
            var endpoint = new SessionEndpoint("crm.example", new Uri("https://crm.example/genesisrest.svc/"), null);
            var authentication = new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthentication(new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthenticationData("anna", "secret"));

            var created = (AppSession)await new AppSessionRepository(parameterStorage, new AppSessionFactory()).CreateSessionAsync(endpoint, authentication, new DorvaLin.CrossApp.Core.Session.Security.NoSessionSecurity());

            // The next start finds it.
            var loaded = (AppSession)await new AppSessionRepository(parameterStorage, new AppSessionFactory()).LoadSessionAsync();
            Assert.Equal(created.Id, loaded.Id);
            Assert.False(loaded.Temporary);

            // A temporary session does not outlive the app: the next start removes it and logs in.
            var temporary = (AppSession)await new AppSessionRepository(parameterStorage, new AppSessionFactory()).CreateSessionAsync(endpoint, authentication, new DorvaLin.CrossApp.Core.Session.Security.NoSessionSecurity(), true);
            await Assert.ThrowsAsync<NoAppSessionException>(() => new AppSessionRepository(parameterStorage, new AppSessionFactory()).LoadSessionAsync());
            Assert.Equal(new[] { created.Id }, parameterStorage.AvailableSessionIds);
            Assert.Null(parameterStorage.GetEndpoint(temporary.Id));

            // Logging out removes the session and its parameters.
            var repository = new AppSessionRepository(parameterStorage, new AppSessionFactory());
            await repository.LoadSessionAsync();
            await repository.RemoveSessionAsync();
            Assert.Empty(parameterStorage.AvailableSessionIds);
            Assert.Null(await parameterStorage.GetAuthenticationAsync(created.Id));
            await Assert.ThrowsAsync<NoAppSessionException>(() => repository.LoadSessionAsync());
        }

        [Fact]
        public async Task ASessionOfAUserWithoutTheMobileAppsLicenceStopsAtTheLicenceCheckAndDisablesTheOfflineData()
        {
            var server = _crmServer.ServerAddress;
            ((IServiceRegistry)new StartRegistry()).Initialize();
            ((IServiceRegistry)new SessionRegistry()).Initialize();
            var offlineManager = IOC.Resolve<DorvaLin.Core.Storage.Common.Sync.IOfflineManager>();

            // The CRM server replacement grants no user ALLOWMOBILEAPPS; anna signs in with her password.
            var endpoint = new SessionEndpoint($"{server.Host}:{server.Port}", new Uri(server, "/genesisrest.svc/"), null);
            var authentication = new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthentication(new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthenticationData("anna", "anna-secret"));
            var session = (AppSession)await IOC.Resolve<IAppSessionRepository>().CreateSessionAsync(endpoint, authentication, new DorvaLin.CrossApp.Core.Session.Security.NoSessionSecurity());

            var error = await Assert.ThrowsAsync<AppSessionInitializationException>(() => session.InitializeAsync());

            // The user came from the server, and the session went no further than the licence check.
            Assert.Equal(Strings.ErrorMessageLoginNoMobileAppsLicense, error.DisplayMessage);
            Assert.Equal("7D2A61C08E3B4F5A9C1D2E3F40516273", session.Owner.Guid.ToString().Replace("-", string.Empty).ToUpperInvariant());
            Assert.Contains(nameof(DorvaLin.Core.Storage.Common.Sync.IOfflineManager.DisableOfflineAsync), ((RecordingService)(object)offlineManager).Calls);
        }

        /// <summary>
        /// A session's own services as ServiceRegistry and the gW registry join them: the backend session, the
        /// session holder with its HTTP controller, the gW REST backend; the app's definitions are not loaded.
        /// </summary>
        private class SessionRegistry : IServiceRegistry
        {
            void IServiceRegistry.Initialize()
            {
                IOC.RegisterSingletonLazy<LorleRix.Backend.Http.IHttpExecutorFactory, LorleRix.Backend.Http.ManagedHttpExecutorFactory>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Http.IHttpSessionFactory, LorleRix.Backend.Http.HttpSessionFactory>();
                IOC.RegisterSingleton<LorleRix.Backend.Rest.IProductKeyProvider>(new LorleRix.Backend.Rest.StaticProductKeyProvider("GENERAL", "DEVICE", "2.1"));
                IOC.RegisterSingletonLazy<LorleRix.Backend.Rest.IRestSessionFactory, LorleRix.Backend.Rest.RestSessionFactory>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Session.IBackendSession, LorleRix.Backend.Session.BackendSession>();
                IOC.RegisterSingletonLazy<ISessionHolder, SessionHolder>();
                IOC.RegisterMapping<DorvaLin.Core.Base.Session.ISession, ISessionHolder>();
                // TortaVel names no minimum server version; gW asks for 18.1.1, and the replacement reports 8.2.
                IOC.RegisterSingletonLazy<IProductConfiguration, DorvaLin.CrossApp.TortaVel.Configuration.TortaVelProductConfiguration>();
                IOC.RegisterSingletonLazy<IAppHttpSessionControllerFactory, AppHttpSessionControllerFactory>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Setting.IApplicationStates, DorvaLin.Core.Base.Setting.ApplicationStates>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Server.Configuration.IServerConfiguration, LorleRix.Backend.Server.Configuration.GwServerConfiguration>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Server.Feature.IServerFeatureSet, LorleRix.Backend.Server.Feature.ServerFeatureSet>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Feature.IFeatureSet, DorvaLin.Core.Base.Feature.FeatureSet>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Feature.DataProvider.Products.IProductProvider, DorvaLin.Core.Base.Feature.DataProvider.Products.GwProductProvider>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Feature.DataProvider.BuildTypes.IBuildTypeProvider, DorvaLin.Core.Base.Feature.DataProvider.BuildTypes.BuildTypeProvider>();
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Feature.DataProvider.Platforms.IPlatformProvider>());
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.SqlBuilder.ISqlQueryBuilderFactory, LorleRix.Backend.Services.Querying.SqlBuilder.SqlQueryBuilderFactory>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.Serializers.IQueryFilterSerializer, LorleRix.Backend.Services.Querying.Serializers.QueryFilterSerializer>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.Serializers.ISmartTagFilterSerializer, LorleRix.Backend.Services.Querying.Serializers.SmartTagFilterSerializer>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.Serializers.ITeamFilterSerializer, LorleRix.Backend.Services.Querying.Serializers.GwTeamFilterSerializer>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.Modifiers.IQueryModifierService, LorleRix.Backend.Services.Querying.Modifiers.GwQueryModifierService>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Dates.IBackendDateTimeHandler, LorleRix.Backend.Services.Dates.GwBackendDateTimeHandler>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.IBackendQueryHandler, LorleRix.Backend.Services.Querying.GwBackendQueryHandler>();
                IOC.RegisterSingletonLazy<LorleRix.Backend.IOnlineBackend, LorleRix.Backend.GwBackend>();
                IOC.RegisterMapping<LorleRix.Backend.IBackend, LorleRix.Backend.IOnlineBackend>();
                IOC.RegisterSingleton(Recording<DorvaLin.Core.Storage.Common.Sync.IOfflineManager>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Configuration.IOAuthConfiguration>());

                // The framework's start without the app's definitions (their loading is the framework's own job).
                IOC.RegisterSingleton<DorvaLin.Core.Framework.Initialization.CraftyDefinitionsInitializer>(new NoDefinitionsInitializer());
                IOC.RegisterSingleton<DorvaLin.Core.Framework.Initialization.MetadataInitializer>(new NoMetadataInitializer());
                IOC.RegisterSingleton(DispatchProxy.Create<DorvaLin.Core.Framework.Navigation.INavigationDecisionService, StartupNavigation>());
                foreach (var declaration in DorvaLin.Core.DSL.Model.Properties.ModelAssemblyInfo.ServiceDeclarations)
                    IOC.RegisterServiceDeclaration(declaration);
                IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository, DorvaLin.Core.DSL.Model.ObjectTypeDefinitionRepository>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.Model.ICommandDefinitionRepository, DorvaLin.Core.DSL.Model.CommandDefinitionRepository>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.Model.Intent.IIntentDefinitionRepository, DorvaLin.Core.DSL.Model.Intent.IntentDefinitionRepository>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.Model.Scripting.IScriptingDefinitionRepository, DorvaLin.Core.DSL.Model.Scripting.ScriptingDefinitionRepository>();
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Setting.Server.Property.IServerSettingsPropertyLoader>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Scripting.Library.IGlobalScriptLibraryRepository>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Scripting.Modules.IScriptModuleRepository>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Data.FieldHandler.IVirtualFieldHandlerRepository>());
                IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.Permission.Owner.ICorePermissionOwnerRepository, DorvaLin.Core.Framework.Data.Permission.Owner.CorePermissionOwnerRepository>();
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Metadata.PermissionOwner.IPermissionOwnerRepository>());
                IOC.RegisterSingleton(Absent<LorleRix.Backend.Services.Permission.IBackendPermissionHandler>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Definition.IDefinitionModifierService>());
                IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Backend.Caching.ISessionAwareCacheManager, DorvaLin.Core.Base.Backend.Caching.SessionAwareCacheManager>();
                IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.InApp.Settings.IInAppSettingsRepository, DorvaLin.Core.Framework.InApp.Settings.InAppSettingsRepository>();
            }
        }

        private class NoDefinitionsInitializer : DorvaLin.Core.Framework.Initialization.CraftyDefinitionsInitializer
        {
            public NoDefinitionsInitializer() : base(null, null, null, null)
            {
            }

            public override Task<DorvaLin.Core.DSL.Model.CraftyDefinitions> InitializeAsync() => Task.FromResult(new DorvaLin.Core.DSL.Model.CraftyDefinitions());
        }

        private class NoMetadataInitializer : DorvaLin.Core.Framework.Initialization.MetadataInitializer
        {
            public NoMetadataInitializer() : base(null, null, null, null, null)
            {
            }

            public override Task InitializeAsync() => Task.CompletedTask;
        }

        /// <summary>
        /// Navigation whose app definitions have a start page.
        /// </summary>
        public class StartupNavigation : AbsentService
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
                => targetMethod.Name == nameof(DorvaLin.Core.Framework.Navigation.INavigationDecisionService.StartupNavigationAvailable) ? true : base.Invoke(targetMethod, args);
        }

        /// <summary>
        /// An absent service that notes the calls made to it.
        /// </summary>
        public class RecordingService : AbsentService
        {
            public System.Collections.Concurrent.ConcurrentQueue<string> Calls { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Enqueue(targetMethod.Name);
                return base.Invoke(targetMethod, args);
            }
        }

        private static T Recording<T>() where T : class => DispatchProxy.Create<T, RecordingService>();

        private class StartRegistry : IServiceRegistry
        {
            void IServiceRegistry.Initialize()
            {
                var storage = new MemoryStorage();
                IOC.RegisterSingleton<DorvaLin.Core.Base.Storage.IValueStorage>(storage);
                IOC.RegisterSingleton<DorvaLin.Core.Base.Storage.ISecureStorage>(storage);
                IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Setting.ISettingStorageProvider, DorvaLin.Core.Base.Setting.SettingStorageProvider>();
                IOC.RegisterSingletonLazy<IAppSessionParameterStorage, AppSessionParameterStorage>();
                IOC.RegisterSingletonLazy<IAppSessionFactory, AppSessionFactory>();
                IOC.RegisterSingletonLazy<IAppSessionRepository, AppSessionRepository>();
                IOC.RegisterSingletonLazy<IAppConstructFactory, DorvaLin.CrossApp.Core.Services.AppConstructFactory>();
                IOC.RegisterSingletonLazy<IWindowManager, WindowManager>();
                IOC.RegisterSingletonLazy<IProductConfiguration, GwProductConfiguration>();
                IOC.RegisterSingletonLazy<ILoginConfiguration, GwLoginConfiguration>();
                IOC.RegisterSingletonLazy<IAppSpecificStrings, AppSpecificStringsGw>();
                IOC.RegisterSingletonLazy<ILoginPresetService, LoginPresetService>();
                IOC.RegisterSingletonLazy<ICrashHandler, NullCrashHandler>();
                IOC.RegisterSingletonLazy<ITimerFactory, TimerFactory>();
                IOC.RegisterSingleton<IMainThreadDispatcher>(new ImmediateDispatcher());

                IOC.RegisterSingleton(Absent<IDialogManager>());
                IOC.RegisterSingleton(Absent<ICrossDispatcher>());
                IOC.RegisterSingleton<IStorageProvider>(new TempStorageProvider(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "crossapp-" + Guid.NewGuid().ToString("N"))));
                IOC.RegisterSingleton(Absent<ISystemServices>());
                IOC.RegisterSingleton(Absent<IEnvironmentReporter>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Services.ILanguageService>());
                IOC.RegisterSingleton(Absent<ISessionStorageMaintainer>());
                IOC.RegisterSingleton(Absent<IApplicationLifecycleService>());
                IOC.RegisterSingleton(Absent<ICustomizationsService>());
                IOC.RegisterSingleton(Absent<ILoginQrCodeService>());
                IOC.RegisterSingleton(Absent<ISessionEndpointResolver>());
                IOC.RegisterSingleton(Absent<ISessionAuthenticatorFactory>());
                IOC.RegisterSingleton(Absent<ISessionSecurityConfigurator>());
                IOC.RegisterSingleton(Absent<ISessionHolder>());
                IOC.RegisterSingleton(Absent<IAppHttpSessionControllerFactory>());
                IOC.RegisterSingleton(Absent<LorleRix.Backend.Session.IBackendSession>());
                IOC.RegisterSingleton(Absent<LorleRix.Backend.IBackend>());
                IOC.RegisterSingleton(Absent<LorleRix.Backend.IOnlineBackend>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Storage.Common.Sync.IOfflineManager>());
                IOC.RegisterSingleton(Absent<LorleRix.Backend.Server.Feature.IServerFeatureSet>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Session.Security.Verifier.ISessionSecurityVerifier>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Storage.Databases.IDatabaseRepository>());
                IOC.RegisterSingleton(Absent<DorvaLin.CrossApp.Core.Pages.Controls.ICrossAppControlFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Framework.Common.Controls.ICrossControlFactory>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Storage.Metadata.IMetadataCachingController>());
                IOC.RegisterSingleton(Absent<DorvaLin.Core.Base.Interface.DeviceInfo.IDeviceInfoProvider>());
            }
        }

        private static T Absent<T>() where T : class => DispatchProxy.Create<T, AbsentService>();

        /// <summary>
        /// A service the device does not have: does nothing and answers with empty values.
        /// </summary>
        public class AbsentService : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var returnType = targetMethod.ReturnType;
                if (returnType == typeof(void))
                    return null;
                if (returnType == typeof(Task))
                    return Task.CompletedTask;
                if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var resultType = returnType.GetGenericArguments()[0];
                    var result = Empty(resultType);
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType).Invoke(null, new[] { result });
                }
                return Empty(returnType);
            }

            private static object Empty(Type type)
            {
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                // A list or collection it would hand back is empty.
                if (type.IsInterface && type.IsGenericType && type.GetGenericArguments().Length == 1)
                {
                    var items = Array.CreateInstance(type.GetGenericArguments()[0], 0);
                    return type.IsInstanceOfType(items) ? items : null;
                }
                if (typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && type != typeof(string) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    return Activator.CreateInstance(type);
                return null;
            }
        }

        private class MemoryStorage : DorvaLin.Core.Base.Storage.IValueStorage, DorvaLin.Core.Base.Storage.ISecureStorage
        {
            private readonly System.Collections.Concurrent.ConcurrentDictionary<string, object> _values = new System.Collections.Concurrent.ConcurrentDictionary<string, object>();

            public System.Collections.Generic.IReadOnlyCollection<string> Keys => _values.Keys.ToList();
            public void StoreString(string key, string value) => _values[key] = value;
            public void StoreInt(string key, int value) => _values[key] = value;
            public void StoreLong(string key, long value) => _values[key] = value;
            public void StoreBool(string key, bool value) => _values[key] = value;
            public bool TryGetString(string key, out string value) => TryGet(key, out value);
            public bool TryGetInt(string key, out int value) => TryGet(key, out value);
            public bool TryGetLong(string key, out long value) => TryGet(key, out value);
            public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
            public void Delete(string key) => _values.TryRemove(key, out _);
            public void Delete(System.Collections.Generic.IEnumerable<string> keys) { foreach (var key in keys.ToList()) Delete(key); }
            public Task<System.Collections.Generic.IReadOnlyCollection<string>> FindKeysAsync(string prefix) => Task.FromResult<System.Collections.Generic.IReadOnlyCollection<string>>(_values.Keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList());
            public Task<bool> ContainsKeyAsync(string key) => Task.FromResult(_values.ContainsKey(key));
            public Task<string> GetStringAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value as string : null);
            public Task<byte[]> GetBytesAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value as byte[] : null);
            public Task<bool> StoreStringAsync(string key, string value) { _values[key] = value; return Task.FromResult(true); }
            public Task<bool> StoreBytesAsync(string key, byte[] value) { _values[key] = value; return Task.FromResult(true); }
            public Task<bool> DeleteAsync(string key) => Task.FromResult(_values.TryRemove(key, out _));

            private bool TryGet<T>(string key, out T value)
            {
                var found = _values.TryGetValue(key, out var stored) && stored is T;
                value = found ? (T)stored : default(T);
                return found;
            }
        }
    }
}

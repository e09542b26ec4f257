/*
 * Checks how the newer shell's AppSessionRepository keeps sessions across starts, each start being
 * a new repository over one shared parameter storage. StartRegistry fills the static IOC container
 * first. In it, an in-memory store serves as both value and secure storage, and the session
 * storage classes are the real ones. Every other service is a DispatchProxy that does nothing and
 * returns empty values. Because the container is static and shared, the assembly attribute runs
 * all tests in the assembly one after another, and the registry must be initialized before
 * anything is resolved.
 */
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
    /// The newer shell's stored sessions (its start runs in AndroidGwStartTests), on registrations of the
    /// test's own; the services the start only hands on answer as a device without them.
    /// </summary>
    [Collection("IOC")]
    public class CrossAppStartTests
    {
        /// <summary>
        /// The steps run in order: create a stored session, load it in a new repository, create a
        /// temporary one whose next load fails, then load and remove what is left.
        /// </summary>
        [Fact]
        public async Task SessionRepositoryStoresASessionForTheNextStartButNotATemporaryOne()
        {
            ((IServiceRegistry)new StartRegistry()).Initialize();
            // Every repository below gets this one parameter storage, which stands for what
            // survives between starts.
            var parameterStorage = IOC.Resolve<IAppSessionParameterStorage>();
            var endpoint = new SessionEndpoint("crm.example", new Uri("https://crm.example/genesisrest.svc/"), null);
            var authentication = new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthentication(new DorvaLin.CrossApp.Core.Session.Authentication.Basic.BasicSessionAuthenticationData("anna", "secret"));

            // Created without the temporary flag that the later call passes as true.
            var created = (AppSession)await new AppSessionRepository(parameterStorage, new AppSessionFactory(), IOC.Resolve<ISessionHolder>()).CreateSessionAsync(endpoint, authentication, new DorvaLin.CrossApp.Core.Session.Security.NoSessionSecurity());

            // The next start finds it.
            var loaded = (AppSession)await new AppSessionRepository(parameterStorage, new AppSessionFactory(), IOC.Resolve<ISessionHolder>()).LoadSessionAsync();
            // The same id from a new repository shows the session was read back from the storage,
            // not kept by the first repository.
            Assert.Equal(created.Id, loaded.Id);
            Assert.False(loaded.Temporary);

            // A temporary session does not outlive the app: the next start removes it and logs in.
            var temporary = (AppSession)await new AppSessionRepository(parameterStorage, new AppSessionFactory(), IOC.Resolve<ISessionHolder>()).CreateSessionAsync(endpoint, authentication, new DorvaLin.CrossApp.Core.Session.Security.NoSessionSecurity(), true);
            // Loading after a temporary session was created fails with NoAppSessionException.
            // Afterwards the storage holds only the first session's id and no endpoint for the
            // temporary one.
            await Assert.ThrowsAsync<NoAppSessionException>(() => new AppSessionRepository(parameterStorage, new AppSessionFactory(), IOC.Resolve<ISessionHolder>()).LoadSessionAsync());
            Assert.Equal(new[] { created.Id }, parameterStorage.AvailableSessionIds);
            Assert.Null(parameterStorage.GetEndpoint(temporary.Id));

            // Logging out removes the session and its parameters.
            var repository = new AppSessionRepository(parameterStorage, new AppSessionFactory(), IOC.Resolve<ISessionHolder>());
            // RemoveSessionAsync is called on a repository that has just loaded the stored
            // session; after it, no ids, no authentication and nothing to load remain.
            await repository.LoadSessionAsync();
            await repository.RemoveSessionAsync();
            Assert.Empty(parameterStorage.AvailableSessionIds);
            Assert.Null(await parameterStorage.GetAuthenticationAsync(created.Id));
            await Assert.ThrowsAsync<NoAppSessionException>(() => repository.LoadSessionAsync());
        }

        /// <summary>
        /// Registers the services this test's repositories work with; lazy registrations create
        /// their type on first resolve, the others register the given object.
        /// </summary>
        private class StartRegistry : IServiceRegistry
        {
            void IServiceRegistry.Initialize()
            {
                // One object is registered under both interfaces, so a value stored through the
                // value storage can be read back through the secure storage and the other way
                // round.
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

                // Services not exercised here are proxies of AbsentService: calls to them succeed
                // and return empty values.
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

        /// <summary>
        /// DispatchProxy.Create only accepts an interface for T, so every absent service must be an
        /// interface; a class type throws at registration.
        /// </summary>
        private static T Absent<T>() where T : class => DispatchProxy.Create<T, AbsentService>();

        /// <summary>
        /// A service the device does not have: does nothing and answers with empty values.
        /// </summary>
        public class AbsentService : DispatchProxy
        {
            /// <summary>
            /// Builds the answer from the method's return type: void gives null, Task a completed
            /// task, Task&lt;T&gt; a completed task carrying Empty(T), and anything else Empty of
            /// that type. A method returning Task&lt;bool&gt;, for example, gets a finished task
            /// with false.
            /// </summary>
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
                    // Task.FromResult is made generic through reflection because the result type
                    // is only known at run time.
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType).Invoke(null, new[] { result });
                }
                return Empty(returnType);
            }

            /// <summary>
            /// Value types get their default (0, false). A generic interface with one type argument
            /// gets a zero-length array when the array implements it, as with
            /// IEnumerable&lt;string&gt; or IReadOnlyCollection&lt;string&gt;. A concrete
            /// collection with a parameterless constructor, such as List&lt;int&gt;, gets a new
            /// empty one. Strings and everything else get null.
            /// </summary>
            private static object Empty(Type type)
            {
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                // A list or collection it would hand back is empty.
                if (type.IsInterface && type.IsGenericType && type.GetGenericArguments().Length == 1)
                {
                    var items = Array.CreateInstance(type.GetGenericArguments()[0], 0);
                    // For a one-argument interface that the array does not implement, such as
                    // IObservable<T>, the answer is null.
                    return type.IsInstanceOfType(items) ? items : null;
                }
                // Interfaces are abstract, so two-argument ones such as IDictionary<K,V> fail this
                // test and fall through to null.
                if (typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && type != typeof(string) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    return Activator.CreateInstance(type);
                return null;
            }
        }

        /// <summary>
        /// Keeps every value in one concurrent dictionary keyed by string, whatever the value's
        /// type, and serves both the synchronous and the asynchronous storage calls from it.
        /// </summary>
        private class MemoryStorage : DorvaLin.Core.Base.Storage.IValueStorage, DorvaLin.Core.Base.Storage.ISecureStorage
        {
            private readonly System.Collections.Concurrent.ConcurrentDictionary<string, object> _values = new System.Collections.Concurrent.ConcurrentDictionary<string, object>();

            /// <summary>
            /// A copied list, so callers hold a snapshot that later stores and deletes don't
            /// change.
            /// </summary>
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
            /// <summary>
            /// The keys are copied before the first delete, so a lazy sequence built over this
            /// storage's keys is fixed before any entry goes away.
            /// </summary>
            public void Delete(System.Collections.Generic.IEnumerable<string> keys) { foreach (var key in keys.ToList()) Delete(key); }
            /// <summary>
            /// Prefix matching is ordinal and case-sensitive: prefix "s" finds "session.1" but not
            /// "Session.1".
            /// </summary>
            public Task<System.Collections.Generic.IReadOnlyCollection<string>> FindKeysAsync(string prefix) => Task.FromResult<System.Collections.Generic.IReadOnlyCollection<string>>(_values.Keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList());
            public Task<bool> ContainsKeyAsync(string key) => Task.FromResult(_values.ContainsKey(key));
            /// <summary>
            /// A key holding a non-string value reads as null, the same as a missing key;
            /// GetBytesAsync does the same for values that are not byte arrays.
            /// </summary>
            public Task<string> GetStringAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value as string : null);
            public Task<byte[]> GetBytesAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value as byte[] : null);
            public Task<bool> StoreStringAsync(string key, string value) { _values[key] = value; return Task.FromResult(true); }
            public Task<bool> StoreBytesAsync(string key, byte[] value) { _values[key] = value; return Task.FromResult(true); }
            public Task<bool> DeleteAsync(string key) => Task.FromResult(_values.TryRemove(key, out _));

            /// <summary>
            /// Succeeds only when the key exists and its value has the requested type: after
            /// StoreInt("n", 5), TryGetInt gives true and 5, while TryGetString gives false and
            /// null.
            /// </summary>
            private bool TryGet<T>(string key, out T value)
            {
                var found = _values.TryGetValue(key, out var stored) && stored is T;
                value = found ? (T)stored : default(T);
                return found;
            }
        }
    }
}

/*
 * Tests the app shell against the gW product configuration in three areas. Endpoint resolution
 * runs against a live server fixture. Session parameters go through in-memory value and secure
 * storages, so the test can check where each one lands. A login link becomes an activation preset.
 * The nested classes stand in for the platform's HTTP handler factory and the two storage
 * interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Storage;
using DorvaLin.CrossApp.Core.Backend.Http.Client;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.gW.Configuration;
using LorleRix.Backend.Server.Configuration;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The newer app shell (part 021) with the gW product (022): resolving the server endpoint,
    /// storing a session's parameters, and the login preset of a login link.
    /// </summary>
    public class CrossAppTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _crmServer;

        /// <summary>
        /// xUnit builds one CrmServerFixture for the whole class and hands the same instance to
        /// every test, so all tests share one running server.
        /// </summary>
        public CrossAppTests(CrmServerFixture crmServer)
        {
            _crmServer = crmServer;
        }

        [Fact]
        public async Task EndpointResolverFindsTheRestServiceOfATypedAddressAndRefusesABadPort()
        {
            // The plain handler factory gives the resolver a NativeHttpClientHandler with nothing
            // overridden, so its requests reach the fixture's server directly.
            var resolver = new SessionEndpointResolver(new GwServerConfiguration(), new DorvaLin.Core.Base.Backend.Http.HttpClientFactory(), new PlainHttpClientHandlerFactory(), null, null);
            var server = _crmServer.ServerAddress;

            // Host and port as typed at login: https is tried first, then http, on the product's
            // REST path.
            var typed = await resolver.ResolveAsync($"{server.Host}:{server.Port}");
            // The fixture answers over http, so the expected REST address uses http even though
            // https is tried first.
            Assert.Equal(new Uri($"http://{server.Host}:{server.Port}/genesisrest.svc/"), typed.RestUri);
            Assert.Equal($"{server.Host}:{server.Port}", typed.OriginalAddress);

            // A full address with no path gets the REST path too.
            var absolute = await resolver.ResolveAsync($"http://{server.Host}:{server.Port}");
            // A full http address and the bare host:port resolve to the same REST address.
            Assert.Equal(typed.RestUri, absolute.RestUri);

            // 70000 is above the largest TCP port (65535); the resolver reports this as a
            // SessionEndpointResolvingException, not as a connection failure.
            await Assert.ThrowsAsync<SessionEndpointResolvingException>(() => resolver.ResolveAsync($"{server.Host}:70000"));
        }

        [Fact]
        public async Task SessionParametersAreStoredUnderTheSessionIdAndReadBack()
        {
            var valueStorage = new MemoryValueStorage();
            var secureStorage = new MemorySecureStorage();
            var storage = new AppSessionParameterStorage(valueStorage, secureStorage, null, null);

            storage.StoreEndpoint("s1", new SessionEndpoint("crm.example", new Uri("https://crm.example/genesisrest.svc/"), null));
            await storage.StoreAuthenticationAsync("s1", new BasicSessionAuthentication(new BasicSessionAuthenticationData("acme", "anna", "secret")));
            await storage.StoreSecurityAsync("s1", new PinSessionSecurity("1234"));
            // The session id must be registered separately; storing its parameters alone does not
            // add it to AvailableSessionIds.
            storage.StoreAvailableSessionId("s1");

            Assert.Equal(new[] { "s1" }, storage.AvailableSessionIds);
            Assert.Equal(new Uri("https://crm.example/genesisrest.svc/"), storage.GetEndpoint("s1").RestUri);
            var authentication = (BasicSessionAuthentication)await storage.GetAuthenticationAsync("s1");
            Assert.True(authentication.Verify("secret"));
            var security = (PinSessionSecurity)await storage.GetSecurityAsync("s1");
            Assert.True(security.Verify("1234"));
            Assert.False(security.Verify("4321"));
            // The password and PIN go to the secure storage only.
            Assert.DoesNotContain(valueStorage.Values.Values.OfType<string>(), value => value.Contains("secret") || value.Contains("1234"));

            // A session whose secure parameters are lost keeps its sign-in kind without a secret.
            await secureStorage.DeleteAsync("Session_s1_AuthParams");
            // The cast would throw if the storage gave back a different authentication kind, so it
            // also checks that the kind survived.
            Assert.False(((BasicSessionAuthentication)await storage.GetAuthenticationAsync("s1")).Verify("secret"));
        }

        [Fact]
        public async Task LoginLinkRegistersAnActivationPresetAndTellsTheLoginPage()
        {
            var presets = new LoginPresetService(new GwLoginConfiguration());
            var changes = new List<LoginPresetSource>();
            // The handler is attached after construction, so the Demo preset offered at start
            // raises no event and only the link's change is recorded.
            presets.PresetsChanged += (sender, args) => changes.Add(args.ChangedPresetSource);

            // gw-mobile://login?serverAddress=crm.example%3A8443&tenant=acme&username=anna&temporary=true
            await new LoginDataProtocolHandler(presets).HandleCallAsync(new string[0], new Dictionary<string, string>
            {
                ["serverAddress"] = "crm.example:8443",
                ["tenant"] = "acme",
                ["username"] = "anna",
                ["temporary"] = "true"
            });

            var loginData = presets.Presets[LoginPresetSource.Activation].LoginData;
            Assert.Equal("crm.example:8443", loginData.ServerAddress);
            Assert.Equal("acme", loginData.Tenant);
            Assert.Equal("anna", loginData.Username);
            // The link carries no password parameter.
            Assert.False(loginData.ContainsPassword);
            Assert.True(loginData.Temporary);
            Assert.False(loginData.SkipLoginSecurity);
            Assert.Equal(new[] { LoginPresetSource.Activation }, changes);

            // The gW demo login is offered from the start; a link without a server address is ignored.
            Assert.True(presets.Presets[LoginPresetSource.Demo].LoginData.SkipLoginSecurity);
            // After this ignored call the Activation preset keeps the tenant "acme" from the first
            // link, not "other".
            await new LoginDataProtocolHandler(presets).HandleCallAsync(new string[0], new Dictionary<string, string> { ["tenant"] = "other" });
            Assert.Equal("acme", presets.Presets[LoginPresetSource.Activation].LoginData.Tenant);
        }

        /// <summary>
        /// No members are overridden; the base handler's behaviour is used unchanged.
        /// </summary>
        private class PlainHttpClientHandler : NativeHttpClientHandler
        {
        }

        private class PlainHttpClientHandlerFactory : INativeHttpClientHandlerFactory
        {
            public NativeHttpClientHandler Create() => new PlainHttpClientHandler();
        }

        private class MemoryValueStorage : IValueStorage
        {
            /// <summary>
            /// Public so a test can inspect everything written as plain values, for example to
            /// check that no secret leaked there.
            /// </summary>
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            /// <summary>
            /// Returns a snapshot list, so a caller can delete keys while it enumerates this
            /// collection.
            /// </summary>
            public IReadOnlyCollection<string> Keys => Values.Keys.ToList();

            public void StoreString(string key, string value) => Values[key] = value;

            public void StoreInt(string key, int value) => Values[key] = value;

            public void StoreLong(string key, long value) => Values[key] = value;

            public void StoreBool(string key, bool value) => Values[key] = value;

            public bool TryGetString(string key, out string value) => TryGet(key, out value);

            public bool TryGetInt(string key, out int value) => TryGet(key, out value);

            public bool TryGetLong(string key, out long value) => TryGet(key, out value);

            public bool TryGetBool(string key, out bool value) => TryGet(key, out value);

            public void Delete(string key) => Values.Remove(key);

            public void Delete(IEnumerable<string> keys)
            {
                // The keys are copied first, so passing a sequence that reads Values.Keys does not
                // modify the dictionary during enumeration.
                foreach (string key in keys.ToList())
                    Values.Remove(key);
            }

            private bool TryGet<T>(string key, out T value)
            {
                // A value is found only if the key exists and holds the requested type. For
                // example, after StoreInt("a", 5), TryGetString("a") returns false with a null
                // value.
                bool found = Values.TryGetValue(key, out object stored) && stored is T;
                value = found ? (T)stored : default(T);
                return found;
            }
        }

        private class MemorySecureStorage : ISecureStorage
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            /// <summary>
            /// Matches prefixes by ordinal comparison, so "Session_s1" matches
            /// "Session_s1_AuthParams" but not "session_s1_…".
            /// </summary>
            public Task<IReadOnlyCollection<string>> FindKeysAsync(string prefix) => Task.FromResult<IReadOnlyCollection<string>>(_values.Keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList());

            public Task<bool> ContainsKeyAsync(string key) => Task.FromResult(_values.ContainsKey(key));

            /// <summary>
            /// Returns null both for a missing key and for a key that holds bytes rather than a
            /// string.
            /// </summary>
            public Task<string> GetStringAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value as string : null);

            public Task<byte[]> GetBytesAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var value) ? value as byte[] : null);

            public Task<bool> StoreStringAsync(string key, string value)
            {
                _values[key] = value;
                // Always reports success; the dictionary entry is simply overwritten.
                return Task.FromResult(true);
            }

            public Task<bool> StoreBytesAsync(string key, byte[] value)
            {
                _values[key] = value;
                return Task.FromResult(true);
            }

            /// <summary>
            /// Returns false when the key was not present.
            /// </summary>
            public Task<bool> DeleteAsync(string key) => Task.FromResult(_values.Remove(key));
        }
    }
}

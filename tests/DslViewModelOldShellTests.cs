using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.App;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.LocalFileStorage;
using DorvaLin.Core.Storage.SettingStorage;
using LorleRix.DomainEntity;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The older shell's fingerprint login password (secure storage, keyed by the connection) and its
    /// address image loader (fallback resource vs deferred download).
    /// </summary>
    public class DslViewModelOldShellTests
    {
        [Fact]
        public async Task FingerprintPasswordIsKeptInSecureStoragePerConnection()
        {
            // Both stores live only in memory, so each test starts with no saved settings and no
            // secrets.
            var settings = new MemorySettingStorage();
            var secureStorage = new MemorySecureStorage();
            var information = new FingerprintLoginInformation(settings, new SecureCredentialsStorageService(secureStorage, new HashUtil()));

            // Without user, host and port there is no key: nothing is stored.
            Assert.False(await information.SavePasswordToSecureStorage("secret"));
            // Reading without a key returns null rather than throwing.
            Assert.Null(await information.GetPasswordFromSecureStorage());
            // Checks that the failed save wrote nothing at all to secure storage.
            Assert.Empty(secureStorage.Values);

            information.UserName.Value = "anna";
            information.Host.Value = "crm.example";
            information.Port.Value = 443;
            // With user, host and port set, a key exists, the save reports true and the same
            // password reads back.
            Assert.True(await information.SavePasswordToSecureStorage("secret"));
            Assert.Equal("secret", await information.GetPasswordFromSecureStorage());
            // Checks that no value written to secure storage contains the user name.
            Assert.DoesNotContain(secureStorage.Values.Values, value => value.Contains("anna"));

            // Another connection does not see this password.
            information.Port.Value = 8443;
            // Only the port differs from the saved connection, so the lookup misses and returns
            // null; the port is part of the key.
            Assert.Null(await information.GetPasswordFromSecureStorage());

            // The port is set back to 443 so the delete addresses the same key the save used.
            information.Port.Value = 443;
            await information.DeletePasswordFromSecureStorage();
            Assert.Null(await information.GetPasswordFromSecureStorage());
        }

        [Fact]
        public async Task LegacyFingerprintPasswordMovesToSecureStorageOnce()
        {
            var settings = new MemorySettingStorage();
            var information = new FingerprintLoginInformation(settings, new SecureCredentialsStorageService(new MemorySecureStorage(), new HashUtil()));
            information.UserName.Value = "anna";
            information.Host.Value = "crm.example";
            information.Port.Value = 443;
            // The legacy password sits as plain text in the setting that the migration reads.
            settings.Store("Fingerprint_PassWord", "plain");

            // The migration reports true, makes the password readable from secure storage and
            // overwrites the setting with a marker string.
            Assert.True(await information.MigratePasswordToSecureStorage());
            Assert.Equal("plain", await information.GetPasswordFromSecureStorage());
            Assert.Equal("Not_Saved_In_Settings", settings.Read<string>("Fingerprint_PassWord", null));

            // A second run finds the marker and leaves the stored password alone.
            await information.SavePasswordToSecureStorage("changed");
            // The marker makes the second run return true without copying anything, so the changed
            // password survives.
            Assert.True(await information.MigratePasswordToSecureStorage());
            Assert.Equal("changed", await information.GetPasswordFromSecureStorage());
        }

        [Fact]
        public void AddressListImageFallsBackToResourceWithoutFeatureAndDefersDownloadOtherwise()
        {
            var guid = new GUID("0F1E2D3C4B5A69788796A5B4C3D2E1F0");

            var withoutFeature = CreateAddressImageLoader(addressImagesAvailable: false);
            // Assert.Same requires the loader to hand back the very object that
            // CrossImage.FromResource gives for that resource name.
            Assert.Same(CrossImage.FromResource("permissionowner_user"), withoutFeature.CreateListImage(guid, "permissionowner_user"));

            // With the feature: the downloaded file first, the fallback resource after it; nothing is
            // loaded before the image is displayed.
            var withFeature = CreateAddressImageLoader(addressImagesAvailable: true);
            var image = withFeature.CreateListImage(guid, "permissionowner_user");
            // Two items are the download first and the fallback resource second; Valid holds even
            // though nothing has been fetched yet.
            Assert.Equal(2, image.Items.Count);
            Assert.True(image.Valid);
        }

        [Fact]
        public void AppSelectorListsTheVisibleItemsOfAGroupFromTheAppNetwork()
        {
            // The root holds the group "sales" and a second app "crm". The group holds the apps
            // crm, hidden and unknown, plus the nested group "reports".
            var network = new AppNetworkDefinition();
            var group = new AppNetworkGroupItemDefinition { Id = "sales", ParentGroup = network.Root };
            network.Root.Children.Add(group);
            var nested = new AppNetworkGroupItemDefinition { Id = "reports", ParentGroup = group };
            group.Children.Add(new AppNetworkAppItemDefinition { Id = "crm", ParentGroup = group });
            group.Children.Add(new AppNetworkAppItemDefinition { Id = "hidden", ParentGroup = group });
            group.Children.Add(new AppNetworkAppItemDefinition { Id = "unknown", ParentGroup = group });
            group.Children.Add(nested);
            network.Root.Children.Add(new AppNetworkAppItemDefinition { Id = "crm", ParentGroup = network.Root });

            // Only crm and hidden have definitions, and hidden is marked not standalone; unknown
            // has none.
            var apps = new Dictionary<string, InAppDefinition>
            {
                ["crm"] = new InAppDefinition("crm") { Name = "CRM" },
                ["hidden"] = new InAppDefinition("hidden") { Name = "Hidden", Standalone = false }
            };
            // This version's repository (its indexer throws DefinitionNotFoundException for an unknown id), filled
            // through its internal setter as IDefinitionRepository.Set does.
            var inApps = new InAppDefinitionRepository();
            // SetAppDefinitions is a non-public interface member, so it is found on the interface
            // type and invoked by reflection on the repository instance.
            typeof(IInAppDefinitionRepository).GetMethod("SetAppDefinitions", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(inApps, new object[] { "etag", apps });
            // The definition repository answers only the AppNetwork getter; every other call
            // returns null.
            var definitions = Fake.Create<IDefinitionRepository>((method, args) => method.Name == "get_AppNetwork" ? network : null);
            var iconLoader = Fake.Create<IAppIconLoader>((method, args) => CrossImage.Empty);
            var imageLoaders = Fake.Create<IImageLoaderProvider>((method, args) => method.Name == "get_AppIconLoader" ? iconLoader : null);
            // The cache gets a manager fake whose handler is null, so all of its calls return null
            // or default values.
            var repository = new AppViewModelRepository(inApps, definitions, imageLoaders,
                new SessionAwareKeyValueCache<string, AppViewModel>(Fake.Create<ISessionAwareCacheManager>(null)));

            // The group shows its standalone app (wrapped with the group) and its subgroup; the app
            // that is not standalone and the one no definition knows are left out.
            var inGroup = repository.GetApps("sales").ToList();
            // The order follows the group's children: crm is first and reports is last, with
            // hidden and unknown dropped between them.
            Assert.Equal(new[] { "crm", "reports" }, inGroup.Select(app => app.Id));
            Assert.IsType<AppItemInGroupViewModel>(inGroup[0]);
            Assert.IsType<AppGroupViewModel>(inGroup[1]);

            // No group id is the root; an unknown group shows nothing.
            Assert.Equal(new[] { "sales", "crm" }, repository.GetApps().Select(app => app.Id));
            // An app directly under the root is a plain AppItemViewModel, not the in-group
            // wrapper.
            Assert.IsType<AppItemViewModel>(repository.GetApps().Last());
            Assert.Empty(repository.GetApps("nowhere"));
        }

        private static AddressImageLoader CreateAddressImageLoader(bool addressImagesAvailable)
        {
            // The feature's IsAvailable answers the flag, so this one parameter switches the
            // loader between its two paths.
            var feature = Fake.Create<IFeature>((method, args) => method.Name == "get_IsAvailable" ? (object)addressImagesAvailable : null);
            var featureSet = Fake.Create<IFeatureSet>((method, args) => method.Name == "get_AddressImageLoading" ? feature : null);
            // The network checks both answer true, so connectivity does not block the download
            // path. The other dependencies are fakes with no handler.
            var deviceInfo = Fake.Create<IDeviceInfoProvider>((method, args) =>
                method.Name == nameof(IDeviceInfoProvider.IsNetworkConnectionAtLeast) || method.Name == "get_NetworkConnectionAvailable" ? (object)true : null);
            return new AddressImageLoader(Fake.Create<IDeviceDependentSizeCalculator>(null), Fake.Create<IStorageItemRepository>(null),
                Fake.Create<LorleRix.Backend.Interface.IBackend>(null), deviceInfo, featureSet, Fake.Create<ISessionAwareCacheManager>(null));
        }

        public class Fake : DispatchProxy
        {
            /// <summary>
            /// A null handler makes every call return null, or the default value for value-type
            /// results.
            /// </summary>
            private Func<MethodInfo, object[], object> _handler;

            public static T Create<T>(Func<MethodInfo, object[], object> handler) where T : class
            {
                // DispatchProxy.Create returns an instance of a generated subclass of Fake that
                // implements T; the cast through object reaches its handler field.
                var proxy = DispatchProxy.Create<T, Fake>();
                ((Fake)(object)proxy)._handler = handler;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var result = _handler?.Invoke(targetMethod, args);
                // A null can't be unboxed into a value-type return such as bool or int, so a
                // default instance is made; void results are left as null.
                if (result == null && targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void))
                {
                    return Activator.CreateInstance(targetMethod.ReturnType);
                }
                return result;
            }
        }

        /// <summary>
        /// Settings are kept in one dictionary as objects; Read casts the stored object to T, so it
        /// must be read with the type it was stored with.
        /// </summary>
        private class MemorySettingStorage : ISettingStorage
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public void Store<T>(string key, T value) => _values[key] = value;

            public T Read<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) ? (T)value : defaultValue;

            public void Reset() => _values.Clear();

            /// <summary>
            /// Not reached by these tests, so it throws.
            /// </summary>
            public void ResetASettingForAllUsers<T>(UserSpecificSetting<T> setting) => throw new NotSupportedException();
        }

        /// <summary>
        /// Values is public so tests can inspect exactly what was written.
        /// </summary>
        private class MemorySecureStorage : ISecureStorage
        {
            public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

            /// <summary>
            /// Matches keys by ordinal prefix and returns a snapshot list.
            /// </summary>
            public Task<IReadOnlyCollection<string>> FindKeysAsync(string prefix) => Task.FromResult<IReadOnlyCollection<string>>(Values.Keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList());

            public Task<bool> ContainsKeyAsync(string key) => Task.FromResult(Values.ContainsKey(key));

            /// <summary>
            /// A missing key yields null, which is what the password getters pass on as "no
            /// password".
            /// </summary>
            public Task<string> GetStringAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var value) ? value : null);

            public Task<byte[]> GetBytesAsync(string key) => throw new NotSupportedException();

            public Task<bool> StoreStringAsync(string key, string value)
            {
                Values[key] = value;
                return Task.FromResult(true);
            }

            public Task<bool> StoreBytesAsync(string key, byte[] value) => throw new NotSupportedException();

            /// <summary>
            /// Remove returns false for an absent key, so deleting twice reports failure the second
            /// time.
            /// </summary>
            public Task<bool> DeleteAsync(string key) => Task.FromResult(Values.Remove(key));
        }
    }
}

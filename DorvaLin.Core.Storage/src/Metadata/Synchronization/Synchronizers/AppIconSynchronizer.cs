/*
 * Downloads the app-selector icon of each app from the latest apps sync that has an icon hash, and
 * stores it in the offline file repository. This happens only when the server offers icon
 * downloading. Icons are handled one at a time: an icon already stored at the device-specific size
 * is skipped, and any other icon is fetched and written. Backend and write errors are logged, and
 * the loop continues with the next app.
 */
namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers {

    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Logging;
    using VelreRa.Storage;
    using DorvaLin.Core.Base.Interface;
    using DorvaLin.Core.Base.Interface.DeviceInfo;
    using DorvaLin.Core.Base.Resource;
    using DorvaLin.Core.DSL.Model.InApp;
    using DorvaLin.Core.Storage.Common.Sync;
    using DorvaLin.Core.Storage.LocalFileStorage;
    using LorleRix.Backend;
    using LorleRix.Backend.Exceptions;
    using LorleRix.Backend.Server.Feature;
    using System;

    public class AppIconSynchronizer : ISynchronizer {
        private static readonly ILogger Logger = LogManager.Get<AppIconSynchronizer>();

        private readonly IOnlineBackend _backend;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IDictionary<string, InAppDefinition> _newApps;
        /// <summary>
        /// The pixel size is computed on first use and reused for every icon. It is never computed
        /// when no app has an icon.
        /// </summary>
        private readonly Lazy<int> _imageSizeLazy;

        public AppIconSynchronizer(IOnlineBackend backend, IOfflineFileRepository offlineFileRepository,
                                   IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
                                   IDeviceInfoProvider deviceInfoProvider, IServerFeatureSet serverFeatureSet,
                                   IDictionary<string, InAppDefinition> newApps) {
            _backend = backend;
            _offlineFileRepository = offlineFileRepository;
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _deviceInfoProvider = deviceInfoProvider;
            _serverFeatureSet = serverFeatureSet;
            _newApps = newApps;
            _imageSizeLazy = new Lazy<int>(CalculateAppIconSize);
        }

        public async Task Run(CancellationToken? cancellationToken) {
            // Cancellation is checked before the feature check, so a cancelled run throws even on
            // servers without icon downloading.
            cancellationToken?.ThrowIfCancellationRequested();

            if (!_serverFeatureSet.CraftyIconDownloading.IsAvailable) {
                return;
            }

            await SynchronizeAppIcons(cancellationToken);
        }

        private async Task SynchronizeAppIcons(CancellationToken? cancellationToken) {
            foreach (var app in GetAppsWithIcon()) {
                // Checked between icons, so cancellation stops the loop before the next app. The
                // token is also passed on to the download and the write.
                cancellationToken?.ThrowIfCancellationRequested();

                await SynchronizeAppIcon(app, cancellationToken);
            }
        }

        private IEnumerable<InAppDefinition> GetAppsWithIcon() {
            // Apps whose IconHash is null or empty are skipped.
            return _newApps.Values.Where(app => !string.IsNullOrEmpty(app.IconHash));
        }

        private async Task SynchronizeAppIcon(InAppDefinition app, CancellationToken? cancellationToken) {
            var icon = GetOfflineIcon(app.Id, _imageSizeLazy.Value);
            // The presence of a file at this size is the only check here; the icon hash is not
            // compared.
            if (await icon.ExistsAsync()) {
                return;
            }

            var stream = await LoadAppIconFromBackend(app.Id, _imageSizeLazy.Value, cancellationToken);
            await SaveAppIcon(icon, stream, cancellationToken);
        }

        private ICrossPlatformFile GetOfflineIcon(string appId, int iconSize) {
            // Width and height get the same value, so each icon is square.
            return _offlineFileRepository.Resources.GetAppIcon(appId, iconSize, iconSize);
        }

        private async Task<Stream> LoadAppIconFromBackend(string appId, int iconSize, CancellationToken? cancellationToken) {
            try {
                // Returns null when the backend reports no change or fails with a
                // BackendException, logging only the failure. Other exceptions reach the caller.
                return (await _backend.GetAppIcon(appId, iconSize, iconSize, null, cancellationToken)).Stream;
            } catch (NotModifiedException) {
                // no changes
            } catch (BackendException ex) {
                Logger.Error("Error syncing icons", ex);
            }

            return null;
        }

        private async Task SaveAppIcon(ICrossPlatformFile icon, Stream stream, CancellationToken? token) {
            // A null stream means nothing was downloaded, so no file is created.
            if (stream == null) {
                return;
            }

            // Any write error is logged and not rethrown.
            try {
                await icon.WriteStreamAsync(stream, token);
            } catch (Exception e) {
                Logger.Error("Failed to save icon", e);
            }
        }

        private int CalculateAppIconSize() {
            // Picks the phone or tablet point size and converts it to device pixels.
            var size = _deviceInfoProvider.IsPhoneDevice ? Dimensions.AppSelectorIconSizePhone : Dimensions.AppSelectorIconSizeTablet;
            return _deviceDependentSizeCalculator.ConvertPointsToPixels(size);
        }
    }
}

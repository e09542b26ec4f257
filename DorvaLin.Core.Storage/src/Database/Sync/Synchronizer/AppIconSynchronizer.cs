/*
 * Downloads missing app icons for the current app definitions into offline file storage. Run
 * returns without work when cancellation is already requested (it throws) or the app-icon feature
 * is unavailable. Otherwise the apps with a non-empty icon hash are handled one after another: an
 * icon already on disk at the device's size is skipped, and a missing one is fetched from the
 * backend and written to that file. Backend and write errors are logged and swallowed, so one
 * app's failure does not stop the others. The pixel size is computed once per instance and shared
 * by every icon.
 */
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Storage.LocalFileStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    public class AppIconSynchronizer : ISynchronizer
    {
        private static readonly ILogger Logger = LogManager.Get<AppIconSynchronizer>();

        private readonly IOnlineBackend _backend;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;

        private readonly IDictionary<string, InAppDefinition> _newApps;
        /// <summary>
        /// Lazy so the device query and point-to-pixel conversion happen once, on the first icon
        /// that needs them, and never when the feature is off.
        /// </summary>
        private readonly Lazy<int> _imageSizeLazy;

        public AppIconSynchronizer(
            IOnlineBackend backend,
            IOfflineFileRepository offlineFileRepository,
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IDeviceInfoProvider deviceInfoProvider,
            IFeatureSet featureSet,
            IDictionary<string, InAppDefinition> newApps)
        {
            this._backend = backend;
            this._offlineFileRepository = offlineFileRepository;
            this._deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            this._deviceInfoProvider = deviceInfoProvider;
            this._featureSet = featureSet;
            this._newApps = newApps;

            this._imageSizeLazy = new Lazy<int>(this.CalculateAppIconSize);
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();

            if (!(this._featureSet.AppIconDownloading.IsAvailable))
            {
                return;
            }

            await this.SynchronizeAppIcons(cancellationToken);
        }

        private async Task SynchronizeAppIcons(CancellationToken? cancellationToken)
        {
            // Icons are fetched one at a time; a failure for one app is absorbed below and the
            // loop continues.
            foreach (InAppDefinition app in this.GetAppsWithIcon())
            {
                await this.SynchronizeAppIcon(app, cancellationToken);
            }
        }

        private IEnumerable<InAppDefinition> GetAppsWithIcon()
        {
            // Apps with a null or empty icon hash have no icon to fetch and are skipped.
            return this._newApps.Values.Where(app => !string.IsNullOrEmpty(app.IconHash));
        }

        private async Task SynchronizeAppIcon(InAppDefinition app, CancellationToken? cancellationToken)
        {
            // The file is looked up by app id with width and height both set to the computed size,
            // so a different device size maps to a different file.
            ICrossPlatformFile icon = this.GetOfflineIcon(app.Id, this._imageSizeLazy.Value);
            // Only existence is checked, so an icon already stored at this size is never
            // downloaded again, whatever its icon hash.
            if (await icon.ExistsAsync())
            {
                return;
            }

            Stream response = await this.LoadAppIconFromBackend(app.Id, this._imageSizeLazy.Value);
            await this.SaveAppIcon(icon, response, cancellationToken);
        }

        private ICrossPlatformFile GetOfflineIcon(string appId, int iconSize)
        {
            return this._offlineFileRepository.AppIcons.GetOfflineIcon(appId, iconSize, iconSize);
        }

        /// <summary>
        /// NotModifiedException and BackendException both end in a null result; any other exception
        /// type propagates out of Run.
        /// </summary>
        private async Task<Stream> LoadAppIconFromBackend(string appId, int iconSize)
        {
            try
            {
                return await this._backend.GetAppIcon(appId, iconSize, iconSize);
            }
            catch (NotModifiedException)
            {
                //ignore not modified exception
            }
            catch (BackendException e)
            {
                Logger.Error("Error syncing icons", e);
            }

            return null;
        }

        private async Task SaveAppIcon(ICrossPlatformFile icon, Stream stream, CancellationToken? token)
        {
            // Null means the backend gave nothing usable, and the local file is left untouched.
            if (stream == null)
            {
                return;
            }

            try
            {
                await icon.WriteStreamAsync(stream, token);
            }
            catch (Exception e)
            {
                // Write failures are logged instead of rethrown so the remaining apps are still
                // processed.
                Logger.Error("Failed to save icon", e);
            }
        }

        /// <summary>
        /// The icon size in points depends on phone versus tablet and is converted to device
        /// pixels; the same value is used for width and height.
        /// </summary>
        private int CalculateAppIconSize()
        {
            double sizeInPoints = this._deviceInfoProvider.IsPhoneDevice ? Dimensions.AppSelectorIconSizePhone : Dimensions.AppSelectorIconSizeTablet;
            return this._deviceDependentSizeCalculator.ConvertPointsToPixels(sizeInPoints);
        }
    }
}

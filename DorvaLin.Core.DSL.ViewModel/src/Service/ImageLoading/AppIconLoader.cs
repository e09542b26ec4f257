/*
 * Produces the images shown for in-app entries in the app selector, in one of two styles chosen by
 * a feature flag. CreateAppImage branches on the style. Each branch asks ShouldDownloadAppIcon
 * whether to fetch the icon from the backend, and otherwise picks a built-in resource from that
 * style's id mapping. Downloads go through the base class, which stores them as PNG files in the
 * AppIcons folder, named by icon hash and pixel size. The style and the pixel size are each
 * computed on first use and then reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Storage.LocalFileStorage;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using System.Linq;
using DorvaLin.Core.DSL.Model.InApp;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Resource;
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public class AppIconLoader : ImageLoaderBase, IAppIconLoader
    {
        /// <summary>
        /// The two visual styles. GetAppIconStyle picks Flat when the FlatAppIcons feature is
        /// available and Paper otherwise.
        /// </summary>
        private enum AppIconStyle
        {
            Paper,
            Flat
        }

        /// <summary>
        /// Subfolder of the image cache that holds downloaded app icons; the base class resolves
        /// every file name against it.
        /// </summary>
        protected override string[] StorageFolder { get; } = { "AppIcons" };

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IBackend _backend;
        private readonly IFeatureSet _featureSet;
        /// <summary>
        /// Holds the style from GetAppIconStyle, created through the session-aware cache manager
        /// rather than a plain Lazy.
        /// </summary>
        private readonly SessionAwareLazy<AppIconStyle> _appIconStyleLazy;
        /// <summary>
        /// Pixel edge length of a downloaded icon, computed once by CalculateAppIconSize. It is
        /// part of each cache file name and of each backend request.
        /// </summary>
        private readonly Lazy<int> _appIconPixelSizeLazy;

        /// <summary>
        /// Built-in Paper resources by in-app id; ids absent here fall back to in_app_documents.
        /// Several ids share one resource, for example both search ids map to in_app_smartsearch.
        /// </summary>
        private static readonly IDictionary<string, string> PaperAppIconMapping = new Dictionary<string, string>
        {
            ["smartdesign.appselection"] = "in_app_appselector",
            ["smartdesign.address"] = "in_app_contacts",
            ["smartdesign.address.customer"] = "in_app_xrm_customer",
            ["smartdesign.address.employee"] = "in_app_xrm_employee",
            ["smartdesign.address.supplier"] = "in_app_xrm_supplier",
            ["smartdesign.appointment"] = "in_app_appointments",
            ["smartdesign.calendar"] = "in_app_calendar",
            ["smartdesign.document"] = "in_app_documents",
            ["smartdesign.picassosearch"] = "in_app_smartsearch",
            ["smartdesign.smartsearch"] = "in_app_smartsearch",
            ["smartdesign.task"] = "in_app_task",
            ["smartdesign.ticket"] = "in_app_ticket",
            ["smartdesign.todo"] = "in_app_todo",
            ["smartdesign.report"] = "in_app_report",
            ["smartdesign.phonecall"] = "in_app_phonecall",
            ["smartdesign.project"] = "in_app_projects",
            ["smartdesign.opportunity"] = "in_app_opportunity",
            ["smartdesign.receipts"] = "in_app_receipt",
            ["smartdesign.ebid"] = "in_app_ebid",
            ["smartdesign.email"] = "in_app_email",
            ["smartdesign.questionaire"] = "in_app_survey",
            ["smartdesign.product"] = "in_app_product",
            ["smartdesign.productgroup"] = "in_app_productgroup",
            ["smartdesign.productusage"] = "in_app_productusage",
            ["smartdesign.serviceagreement"] = "in_app_serviceagreement",
            ["smartdesign.time"] = "in_app_timerecord",
            ["dorvalin.cockpit"] = "in_app_cockpit",
            ["dorvalin.holiday"] = "in_app_appointments",
            ["dorvalin.maps"] = "in_app_maps",
            ["dorvalin.settings"] = "in_app_settings",
            ["dorvalin.smartsearch"] = "in_app_smartsearch",
            ["smartdesign.expenses"] = "in_app_expenses",
        };

        /// <summary>
        /// Paper ids listed here never download an icon, even when they have a hash, so they always
        /// show their mapped resource.
        /// </summary>
        private static readonly ISet<string> PaperAppIconBlacklist = new HashSet<string>
        {
"smartdesign.picassosearch", "smartdesign.smartsearch", "smartdesign.address.customer", "smartdesign.address.employee", "smartdesign.address.supplier",
"smartdesign.appselection",
};

        /// <summary>
        /// Built-in Flat resources, covering only the ids listed. Any other id that does not
        /// download gets in_app_flat_placeholder.
        /// </summary>
        private static readonly IDictionary<string, string> FlatAppIconMapping = new Dictionary<string, string>
        {
            ["smartdesign.appselection"] = "in_app_flat_appselector",
            ["smartdesign.picassosearch"] = "in_app_flat_search",
            ["smartdesign.smartsearch"] = "in_app_flat_search",
            ["dorvalin.cockpit"] = "in_app_flat_cockpit",
            ["dorvalin.holiday"] = "in_app_flat_holiday",
            ["dorvalin.maps"] = "in_app_flat_maps",
            ["dorvalin.settings"] = "in_app_flat_settings",
            ["dorvalin.smartsearch"] = "in_app_flat_search"
        };

        /// <summary>
        /// Flat ids that never download and so always show their resource from FlatAppIconMapping.
        /// </summary>
        private static readonly ISet<string> FlatAppIconBlacklist = new HashSet<string>
        {
            "smartdesign.picassosearch", "smartdesign.smartsearch", "smartdesign.appselection"
        };

        public AppIconLoader(
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository,
            IDeviceInfoProvider deviceInfoProvider,
            IBackend backend,
            IFeatureSet featureSet, ISessionAwareCacheManager sessionAwareCacheManager)
            : base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _backend = backend;
            _featureSet = featureSet;
            // Only the delegate is stored here; GetAppIconStyle first runs when CreateAppImage or
            // CreateGroupImage reads Value.
            _appIconStyleLazy = new SessionAwareLazy<AppIconStyle>(sessionAwareCacheManager, GetAppIconStyle);
            _appIconPixelSizeLazy = new Lazy<int>(CalculateAppIconSize);
        }

        /// <summary>
        /// The style is read on every call, so both public methods follow the same cached style.
        /// </summary>
        public ICrossImage CreateAppImage(InAppDefinition inAppDefinition)
        {
            if (_appIconStyleLazy.Value == AppIconStyle.Flat)
                return CreateFlatAppImage(inAppDefinition);

            return CreatePaperAppImage(inAppDefinition);
        }

        /// <summary>
        /// The group image is always a built-in resource and is never downloaded.
        /// </summary>
        public ICrossImage CreateGroupImage()
        {
            if (_appIconStyleLazy.Value == AppIconStyle.Flat)
                return CrossImage.FromResource("in_app_flat_appselector");

            return CrossImage.FromResource("in_app_appselector");
        }

        /// <summary>
        /// The fallback name is resolved first because both the no-download path and the download
        /// path use it.
        /// </summary>
        private ICrossImage CreatePaperAppImage(InAppDefinition inAppDefinition)
        {
            string fallbackAppIconName;
            if (!PaperAppIconMapping.TryGetValue(inAppDefinition.Id, out fallbackAppIconName))
                fallbackAppIconName = "in_app_documents";

            if (!ShouldDownloadAppIcon(inAppDefinition, PaperAppIconBlacklist))
                return CrossImage.FromResource(fallbackAppIconName);

            // Nothing is fetched here: the builder receives a function, and LoadAppIconFile runs
            // only when that function reads the lazy value. The fallback resource is added after
            // the file task as a second source.
            var lazyAppIconFile = new AsyncLazy<ICrossPlatformFile>(() => LoadAppIconFile(inAppDefinition));
            return new CrossImageBuilder().AddImageFileTask(() => lazyAppIconFile.Value).AddImageResource(fallbackAppIconName).Build();
        }

        /// <summary>
        /// Unlike Paper, a downloading app gets an image with only the file task and no resource
        /// added, and the mapping is consulted only when no download is made.
        /// </summary>
        private ICrossImage CreateFlatAppImage(InAppDefinition inAppDefinition)
        {
            if (ShouldDownloadAppIcon(inAppDefinition, FlatAppIconBlacklist))
            {
                var lazyAppIconFile = new AsyncLazy<ICrossPlatformFile>(() => LoadAppIconFile(inAppDefinition));
                return new CrossImageBuilder().AddImageFileTask(() => lazyAppIconFile.Value).Build();
            }

            string fallbackAppIconName;
            if (!FlatAppIconMapping.TryGetValue(inAppDefinition.Id, out fallbackAppIconName))
                fallbackAppIconName = "in_app_flat_placeholder";

            return CrossImage.FromResource(fallbackAppIconName);
        }

        /// <summary>
        /// A download needs three things: a non-empty icon hash, an id outside the given list, and
        /// the AppIconDownloading feature. The hash check comes first, so an app with no hash never
        /// reaches the feature lookup.
        /// </summary>
        private bool ShouldDownloadAppIcon(InAppDefinition inAppDefinition, ISet<string> blacklist)
        {
            return !String.IsNullOrEmpty(inAppDefinition.IconHash)
                   && !blacklist.Contains(inAppDefinition.Id)
                   && _featureSet.AppIconDownloading.IsAvailable;
        }

        /// <summary>
        /// Example: icon hash H at 96 pixels gives the cache file H_96.png, so a new hash or a
        /// different device size leads to a new file. The backend is only called if the base class
        /// finds no such file.
        /// </summary>
        private Task<ICrossPlatformFile> LoadAppIconFile(InAppDefinition inAppDefinition)
        {
            string fileName = $"{inAppDefinition.IconHash}_{_appIconPixelSizeLazy.Value}.png";
            return LoadImageAsync(fileName, () =>
                LoadAppIconFromBackend(inAppDefinition.Id, _appIconPixelSizeLazy.Value));
        }

        /// <summary>
        /// The same size is passed as width and height, asking for a square icon.
        /// </summary>
        private Task<Stream> LoadAppIconFromBackend(string appId, int iconSize)
        {
            return _backend.GetAppIcon(appId, iconSize, iconSize);
        }

        private AppIconStyle GetAppIconStyle()
        {
            return _featureSet.FlatAppIcons.IsAvailable ? AppIconStyle.Flat : AppIconStyle.Paper;
        }

        /// <summary>
        /// Phones use the phone point size and all other devices the tablet size; the base class
        /// converts points to device pixels.
        /// </summary>
        private int CalculateAppIconSize()
        {
            double iconSizeInPoints = _deviceInfoProvider.IsPhoneDevice
                                          ? Dimensions.AppSelectorIconSizePhone
                                          : Dimensions.AppSelectorIconSizeTablet;
            return ConvertPointsToPixels(iconSizeInPoints);
        }
    }
}

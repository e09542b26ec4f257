/*
 * Produces app-selector images for in-app definitions in one of three styles: duotone, flat, or
 * paper as the default. The style is chosen from feature flags and held per session. Each style
 * has a table of bundled resource names and a set of ids whose icons are never downloaded. Duotone
 * and flat also have a table that redirects some ids to other definitions. When the server
 * supports icon downloading and a definition carries an icon hash, the image is a downloaded PNG
 * named by hash and pixel size, kept in the AppIcons folder and layered with a bundled resource.
 * Otherwise only the bundled resource is shown.
 */
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class InAppIconProvider : CachedImageProviderBase, IInAppIconProvider
    {
        /// <summary>
        /// GetAppIconStyle checks duotone first, then flat, so duotone wins when both flags are on.
        /// </summary>
        private enum AppIconStyle
        {
            Duotone,
            Paper,
            Flat
        }

        /// <summary>
        /// Maps each app id to its paper resource; several ids share a resource, such as the two
        /// search ids. Ids missing here fall back to in_app_documents.
        /// </summary>
        private static readonly IDictionary<string, string> PaperAppIconMapping = new Dictionary<string, string>()
        {
            { "smartdesign.appselection", "in_app_appselector" },
            { "smartdesign.address", "in_app_contacts" },
            { "smartdesign.address.customer", "in_app_xrm_customer" },
            { "smartdesign.address.employee", "in_app_xrm_employee" },
            { "smartdesign.address.supplier", "in_app_xrm_supplier" },
            { "smartdesign.appointment", "in_app_appointments" },
            { "smartdesign.calendar", "in_app_calendar" },
            { "smartdesign.document", "in_app_documents" },
            { "smartdesign.picassosearch", "in_app_smartsearch" },
            { "smartdesign.smartsearch", "in_app_smartsearch" },
            { "smartdesign.task", "in_app_task" },
            { "smartdesign.ticket", "in_app_ticket" },
            { "smartdesign.todo", "in_app_todo" },
            { "smartdesign.report", "in_app_report" },
            { "smartdesign.phonecall", "in_app_phonecall" },
            { "smartdesign.project", "in_app_projects" },
            { "smartdesign.opportunity", "in_app_opportunity" },
            { "smartdesign.receipts", "in_app_receipt" },
            { "smartdesign.ebid", "in_app_ebid" },
            { "smartdesign.email", "in_app_email" },
            { "smartdesign.questionaire", "in_app_survey" },
            { "smartdesign.product", "in_app_product" },
            { "smartdesign.productgroup", "in_app_productgroup" },
            { "smartdesign.productusage", "in_app_productusage" },
            { "smartdesign.serviceagreement", "in_app_serviceagreement" },
            { "smartdesign.time", "in_app_timerecord" },
            { "smartdesign.cockpit.mobile", "in_app_cockpit" },
            { "dorvalin.holiday", "in_app_appointments" },
            { "dorvalin.maps", "in_app_maps" },
            { "dorvalin.settings", "in_app_settings" },
            { "dorvalin.smartsearch", "in_app_smartsearch" },
            { "smartdesign.expenses", "in_app_expenses" },
        };

        /// <summary>
        /// Ids in this set always show the bundled paper resource, even when an icon hash and
        /// server download support exist.
        /// </summary>
        private static readonly ISet<string> PaperAppIconBlacklist = new HashSet<string>(new[]
        {
            "smartdesign.picassosearch",
            "smartdesign.smartsearch",
            "smartdesign.address.customer",
            "smartdesign.address.employee",
            "smartdesign.address.supplier",
            "smartdesign.appselection"
        });

        /// <summary>
        /// An id here is redirected only when the target definition exists in the repository and
        /// has a non-empty icon hash; otherwise the original definition is used.
        /// </summary>
        private static readonly IDictionary<string, string> FlatAppIdMapping = new Dictionary<string, string>
        {
            { "dorvalin.holiday", "smartdesign.holiday" },
            { "dorvalin.maps", "smartdesign.map" },
            { "dorvalin.smartsearch", "smartdesign.smartsearch" }
        };

        /// <summary>
        /// Flat bundled resources; ids missing here use in_app_flat_placeholder.
        /// </summary>
        private static readonly IDictionary<string, string> FlatAppIconMapping = new Dictionary<string, string>
        {
            { "smartdesign.appselection", "in_app_flat_appselector" },
            {"smartdesign.cockpit.mobile", "in_app_flat_cockpit"},
            { "dorvalin.holiday", "in_app_flat_holiday" },
            { "dorvalin.maps", "in_app_flat_maps" },
            { "dorvalin.settings", "in_app_flat_settings" },
            { "dorvalin.smartsearch", "in_app_flat_search" }
        };

        private static readonly ISet<string> FlatAppIconBlacklist = new HashSet<string>(new[] { "smartdesign.appselection" });

        /// <summary>
        /// Holds the same keys and targets as the flat redirect table.
        /// </summary>
        private static readonly IDictionary<string, string> DuotoneAppIdMapping = new Dictionary<string, string>
        {
            { "dorvalin.holiday", "smartdesign.holiday" },
            { "dorvalin.maps", "smartdesign.map" },
            { "dorvalin.smartsearch", "smartdesign.smartsearch" },
        };

        private static readonly IDictionary<string, string> DuotoneAppIconMapping = new Dictionary<string, string>
        {
            {"smartdesign.appselection", "in_app_duotone_appselector"},
            {"smartdesign.cockpit.mobile", "in_app_duotone_cockpit"},
            {"dorvalin.holiday", "in_app_duotone_holiday"},
            {"dorvalin.maps", "in_app_duotone_maps"},
            {"dorvalin.settings", "in_app_duotone_settings"},
            {"dorvalin.smartsearch", "in_app_duotone_search"},
        };

        private static readonly ISet<string> DuotoneAppIconBlacklist = new HashSet<string>(new[] { "smartdesign.appselection" });

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IBackend _backend;
        private readonly IFeatureSet _featureSet;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        /// <summary>
        /// The style is resolved lazily through the session cache manager rather than on every
        /// image request.
        /// </summary>
        private readonly SessionAwareLazy<AppIconStyle> _appIconStyleLazy;
        /// <summary>
        /// Computed on first use and then kept for the provider's lifetime, unlike the
        /// session-scoped style.
        /// </summary>
        private readonly Lazy<int> _appIconPixelSizeLazy;

        protected override string[] StorageFolder { get; } = new[] { "AppIcons" };

        public InAppIconProvider(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository,
            IDeviceInfoProvider deviceInfoProvider, IBackend backend, IFeatureSet featureSet, IServerFeatureSet serverFeatureSet,
            ISessionAwareCacheManager sessionAwareCacheManager, IInAppDefinitionRepository inAppDefinitionRepository) :
            base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _backend = backend;
            _featureSet = featureSet;
            _serverFeatureSet = serverFeatureSet;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _appIconStyleLazy = new SessionAwareLazy<AppIconStyle>(sessionAwareCacheManager, GetAppIconStyle);
            _appIconPixelSizeLazy = new Lazy<int>(CalculateAppIconSize);
        }

        public ICrossImage CreateAppImage(InAppDefinition inAppDefinition)
        {
            // Every style other than Duotone or Flat, which means Paper, takes the paper path.
            switch (_appIconStyleLazy.Value)
            {
                case AppIconStyle.Duotone:
                    return CreateDuotoneAppImage(inAppDefinition);

                case AppIconStyle.Flat:
                    return CreateFlatAppImage(inAppDefinition);

                default:
                    return CreatePaperAppImage(inAppDefinition);
            }
        }

        public ICrossImage CreateGroupImage()
        {
            switch (_appIconStyleLazy.Value)
            {
                case AppIconStyle.Duotone:
                    return new CrossImage("in_app_duotone_appselector");

                case AppIconStyle.Flat:
                    return new CrossImage("in_app_flat_appselector");

                default:
                    return new CrossImage("in_app_appselector");
            }
        }

        private ICrossImage CreatePaperAppImage(InAppDefinition inAppDefinition)
        {
            // Unknown ids use the documents resource, so a paper image always has some bundled
            // layer.
            if (!PaperAppIconMapping.TryGetValue(inAppDefinition.Id, out var fallbackResourceId))
            {
                fallbackResourceId = "in_app_documents";
            }

            // In paper style the bundled resource is added first as the Overlay above the
            // downloaded file. Flat and duotone reverse this order and use no flag.
            if (ShouldDownloadAppIcon(inAppDefinition, PaperAppIconBlacklist))
            {
                return new CrossImageBuilder().AddImageResource(fallbackResourceId, CrossImageLoaderFlags.Overlay)
                    .AddImageFileTask(() => LoadAppIconFile(inAppDefinition)).Build();
            }

            return new CrossImage(fallbackResourceId);
        }

        private ICrossImage CreateFlatAppImage(InAppDefinition inAppDefinition)
        {
            return CreateAppImage(inAppDefinition, FlatAppIdMapping, FlatAppIconMapping, FlatAppIconBlacklist, "in_app_flat_placeholder");
        }

        private ICrossImage CreateDuotoneAppImage(InAppDefinition inAppDefinition)
        {
            return CreateAppImage(inAppDefinition, DuotoneAppIdMapping, DuotoneAppIconMapping, DuotoneAppIconBlacklist, "in_app_duotone_placeholder");
        }

        private ICrossImage CreateAppImage(InAppDefinition inAppDefinition, IDictionary<string, string> appIdMappings, IDictionary<string, string> appIconMappings, ISet<string> blacklist, string fallbackResourceId)
        {
            // The targets are not themselves keys of either redirect table, so the recursion goes
            // at most one level deep. Example in flat style: dorvalin.maps becomes
            // smartdesign.map, and the blacklist and resource lookups then use the mapped id. With
            // downloading unavailable, smartdesign.map has no flat resource entry, so the
            // placeholder results.
            if (appIdMappings != null && appIdMappings.TryGetValue(inAppDefinition.Id, out var mappedInAppId) &&
                _inAppDefinitionRepository.TryGetInApp(mappedInAppId, out var mappedInAppDefinition) && !string.IsNullOrEmpty(mappedInAppDefinition.IconHash))
            {
                return CreateAppImage(mappedInAppDefinition, appIdMappings, appIconMappings, blacklist, fallbackResourceId);
            }

            if (ShouldDownloadAppIcon(inAppDefinition, blacklist))
            {
                // The downloaded file is paired with the style's placeholder, not with the id's
                // mapped resource.
                return new CrossImageBuilder().AddImageFileTask(() => LoadAppIconFile(inAppDefinition))
                    .AddImageResource(fallbackResourceId, CrossImageLoaderFlags.None).Build();
            }

            // A null table or a missing id both end at the placeholder.
            if (appIconMappings == null || !appIconMappings.TryGetValue(inAppDefinition.Id, out var resourceId))
            {
                resourceId = fallbackResourceId;
            }

            return new CrossImage(resourceId);
        }

        private bool ShouldDownloadAppIcon(InAppDefinition inAppDefinition, ISet<string> blacklist)
        {
            // All three must hold: a non-empty hash, an id outside the given set (or no set at
            // all), and server download support.
            return !string.IsNullOrEmpty(inAppDefinition.IconHash) && (blacklist == null || !blacklist.Contains(inAppDefinition.Id)) &&
                   _serverFeatureSet.CraftyIconDownloading.IsAvailable;
        }

        private Task<ICrossPlatformFile> LoadAppIconFile(InAppDefinition inAppDefinition)
        {
            // Example: hash abc at 96 pixels gives abc_96.png. A new hash or a different device
            // size produces a new file, so stale icons are not reused under the same name.
            var fileName = $"{inAppDefinition.IconHash}_{_appIconPixelSizeLazy.Value}.png";
            // Requests a square icon, using the same pixel size for width and height that went
            // into the file name.
            return LoadImageAsync(fileName, () => LoadAppIconFromBackend(inAppDefinition.Id, _appIconPixelSizeLazy.Value));
        }

        private async Task<Stream> LoadAppIconFromBackend(string appId, int iconSize)
        {
            // Only the Stream of the backend result is handed on to LoadImageAsync.
            return (await _backend.GetAppIcon(appId, iconSize, iconSize)).Stream;
        }

        private AppIconStyle GetAppIconStyle()
        {
            if (_featureSet.DuotoneIcons.IsAvailable)
            {
                return AppIconStyle.Duotone;
            }
            else if (_featureSet.FlatAppIcons.IsAvailable)
            {
                return AppIconStyle.Flat;
            }

            return AppIconStyle.Paper;
        }

        private int CalculateAppIconSize()
        {
            // The point size depends on whether the device is a phone and is converted to pixels
            // by the base class.
            var appIconSize = _deviceInfoProvider.IsPhoneDevice ? Dimensions.AppSelectorIconSizePhone : Dimensions.AppSelectorIconSizeTablet;
            return ConvertPointsToPixels(appIconSize);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.LocalFileStorage;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    /// <summary>
    /// Downloads record and view icons for a fixed list of object types when the server prefers
    /// remote icons; a stored hash per icon file skips unchanged downloads.
    /// </summary>
    public class ObjectTypeIconSynchronizer : ISynchronizer
    {
        private class ObjectTypeIconConfiguration
        {
            public ObjectTypeName Type { get; }
            public ObjectTypeIconType[] IconTypes { get; }
            /// <summary>
            /// Every subtype gets its own record icon file, all checked against the record icon
            /// hash of the parent type.
            /// </summary>
            public string[] SubTypes { get; private set; }

            public ObjectTypeIconConfiguration(ObjectTypeName type, params ObjectTypeIconType[] iconTypes)
            {
                Type = type;
                IconTypes = iconTypes;
                SubTypes = Array.Empty<string>();
            }

            /// <summary>
            /// Changes this instance and returns it, so it can be chained onto the constructor.
            /// </summary>
            public ObjectTypeIconConfiguration WithSubTypes(params string[] subTypes)
            {
                SubTypes = subTypes;
                return this;
            }
        }

        private static readonly ILogger Logger = LogManager.Get<ObjectTypeIconSynchronizer>();

        private const string FILE_HASH_KEY = "Hash";

        private readonly IOnlineBackend _backend;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IFeatureSet _featureSet;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IMetadataDatabaseHandler _metadataDatabaseHandler;

        /// <summary>
        /// The pixel size is worked out once, on first use, and reused for every icon path and
        /// download.
        /// </summary>
        private readonly Lazy<int> _imageSizeLazy;

        /// <summary>
        /// A type gets an icon only when its IconTypes list names it; subtypes get record icons
        /// only, never view icons.
        /// </summary>
        private readonly ObjectTypeIconConfiguration[] _defaultIconConfigurations = new[]
        {
            new ObjectTypeIconConfiguration(ObjectTypeNames.Address, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon)
                .WithSubTypes("singlecontact", "company", "contactperson"),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Appointment, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Report, ObjectTypeIconType.RecordIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Document, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon)
                .WithSubTypes("url"),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Todo, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Task, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon)
                .WithSubTypes("ticket"),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Project, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.PhoneCall, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Opportunity, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration((ObjectTypeName)"VOUCHER", ObjectTypeIconType.RecordIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Receipt, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Holiday, ObjectTypeIconType.RecordIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.EMail, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon)
                .WithSubTypes("attachment"),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Questionnaire, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Product, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.ProductGroup, ObjectTypeIconType.RecordIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.ProductUsage, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.ServiceAgreement, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.TimeRecord, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.Expenses, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
            new ObjectTypeIconConfiguration(ObjectTypeNames.EmailDistributionList, ObjectTypeIconType.RecordIcon, ObjectTypeIconType.ViewIcon),
        };

        public ObjectTypeIconSynchronizer(IOnlineBackend backend, 
            IOfflineFileRepository offlineFileRepository,
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IFeatureSet featureSet,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMetadataDatabaseHandler metadataDatabaseHandler)
        {
            _backend = backend;
            _offlineFileRepository = offlineFileRepository;
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _featureSet = featureSet;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _metadataDatabaseHandler = metadataDatabaseHandler;

            _imageSizeLazy = new Lazy<int>(GetIconSize);
        }
        
        public async Task Run(CancellationToken? cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();
            
            if (!_featureSet.PreferRemoteIconImages.IsAvailable)
                return;

            // Icons are fetched one at a time, not in parallel, to keep requests and file writes
            // sequential.
            foreach (var iconConfiguration in _defaultIconConfigurations)
            {
                await SynchronizeObjectTypeIcons(iconConfiguration, cancellationToken);
            }
        }

        private async Task SynchronizeObjectTypeIcons(ObjectTypeIconConfiguration iconConfiguration, CancellationToken? cancellationToken)
        {
            // Types with no definition or no icon data are skipped without a request.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(iconConfiguration.Type, out var definition) || definition.Icons == null)
                return;

            // An empty hash means the server has no such icon, so nothing is fetched for it.
            if (!string.IsNullOrEmpty(definition.Icons.RecordIconHash) && iconConfiguration.IconTypes.Contains(ObjectTypeIconType.RecordIcon))
            {
                await SynchronizeObjectTypeIcon(ObjectTypeIconType.RecordIcon, iconConfiguration.Type, null, definition.Icons.RecordIconHash, cancellationToken);

                foreach (var subType in iconConfiguration.SubTypes)
                {
                    await SynchronizeObjectTypeIcon(ObjectTypeIconType.RecordIcon, iconConfiguration.Type, subType, definition.Icons.RecordIconHash, cancellationToken);
                }
            }

            if (!string.IsNullOrEmpty(definition.Icons.ViewIconHash) && iconConfiguration.IconTypes.Contains(ObjectTypeIconType.ViewIcon))
            {
                await SynchronizeObjectTypeIcon(ObjectTypeIconType.ViewIcon, iconConfiguration.Type, null, definition.Icons.ViewIconHash, cancellationToken);
            }
        }

        private async Task SynchronizeObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, string hash, CancellationToken? cancellationToken)
        {
            var icon = GetOfflineIcon(iconType, objectTypeName, subType, _imageSizeLazy.Value);
            // Downloads when the file is missing, or when the stored hash is absent, different or
            // unreadable.
            if (await icon.ExistsAsync() && (await IconHashChangedAsync(icon.Path, hash)) == false)
                return;

            var stream = await DownloadIconAsync(iconType, objectTypeName, subType, _imageSizeLazy.Value, cancellationToken);
            if (stream == null)
                return;
            try
            {
                await SaveIconAsync(icon, stream, cancellationToken);
            }
            catch (Exception)
            {
                return;
            }
            // The hash is stored only after the new icon was written.
            await UpdateIconHashAsync(icon.Path, hash);
        }

        private async Task<bool> IconHashChangedAsync(string iconPath, string hash)
        {
            try
            {
                var result = await _metadataDatabaseHandler.GetFileInformation(iconPath, FILE_HASH_KEY);
                // An empty stored hash counts as a change, so the icon is fetched again.
                return string.IsNullOrEmpty(result) || !result.Equals(hash);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed getting icon hash for " + iconPath, exception);
                // A failed hash lookup counts as a change and leads to a fresh download.
                return true;
            }
        }

        private async Task UpdateIconHashAsync(string iconPath, string hash)
        {
            try
            {
                await _metadataDatabaseHandler.StoreFileInformation(iconPath, FILE_HASH_KEY, hash);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed storing icon hash for " + iconPath, exception);
            }
        }

        private ICrossPlatformFile GetOfflineIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int iconSize)
        {
            return _offlineFileRepository.Resources.GetObjectTypeIcon(iconType, objectTypeName, subType, iconSize, iconSize);
        }
        
        private async Task<Stream> DownloadIconAsync(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int iconSize, CancellationToken? cancellationToken)
        {
            try
            {
                // Width and height are the same value, so the icons are square.
                var objectTypeIcon = await _backend.GetObjectTypeIcon(iconType, objectTypeName, subType, 
                    iconSize, iconSize, cancellationToken: cancellationToken);

                return objectTypeIcon.Stream;
            }
            catch (BackendException exception)
            {
                // A NotModified response is expected and not logged; every failure returns null,
                // which SaveIconAsync skips.
                if (!(exception is NotModifiedException))
                    Logger.Error($"Failed downloading {iconType} icon for {objectTypeName} {subType}", exception);
            }

            return null;
        }

        private async Task SaveIconAsync(ICrossPlatformFile icon, Stream stream, CancellationToken? token)
        {
            // A null stream means the download failed, and the existing file is kept.
            if (stream == null)
                return;

            try
            {
                await icon.WriteStreamAsync(stream, token);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to save icon " + icon.Name, ex);
                throw;
            }
        }

        private int GetIconSize()
        {
            // Turns the list icon size from points into device pixels, so each screen density gets
            // its own icon files and downloads.
            return _deviceDependentSizeCalculator.ConvertPointsToPixels(Dimensions.ListIconSize);
        }
    }
}

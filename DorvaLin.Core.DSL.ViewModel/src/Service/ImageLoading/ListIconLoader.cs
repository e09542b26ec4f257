/*
 * Supplies the small icons shown beside list entries for data objects and views. An icon reference
 * URL, read from the object or generated for the view, is resolved to a built-in resource name
 * through the icon name repository. Address objects are passed to the address image loader with
 * that name. Other objects and views get an image that tries a downloaded icon first and then the
 * resource, when the repository reports a missing object-type or view icon and a hash is known.
 * Resolved names and built images are kept in session-aware caches keyed by the reference URL, and
 * downloads are stored as files in the ListIcons folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public class ListIconLoader : ImageLoaderBase, IListIconLoader
    {
        private readonly IIconNameRepository _iconNameRepository;
        private readonly IBackend _backend;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IAddressImageLoader _addressImageLoader;
        private readonly IFeatureSet _featureSet;
        protected override string[] StorageFolder { get; } = { "ListIcons" };

        /// <summary>
        /// Built images keyed by reference URL, ignoring case. The cache is shared by data objects
        /// and views, and the first image built for a URL is returned for every later object with
        /// that URL.
        /// </summary>
        private readonly SessionAwareKeyValueCache<string, ICrossImage> _iconUrlImageCache;
        /// <summary>
        /// For address rows only the resource name is cached, because the image is built per object
        /// from its GGUID each time.
        /// </summary>
        private readonly SessionAwareKeyValueCache<string, string> _iconUrlImageResourceNameCache;
        /// <summary>
        /// Pixel size of list icons, computed once and used in both the file name and the backend
        /// request.
        /// </summary>
        private readonly Lazy<int> _listIconPixelSizeLazy;

        public ListIconLoader(
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository,
            IIconNameRepository iconNameRepository,
            ISessionAwareCacheManager sessionAwareCacheManager,
            IBackend backend,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAddressImageLoader addressImageLoader,
            IFeatureSet featureSet)
            : base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _iconNameRepository = iconNameRepository;
            _backend = backend;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _addressImageLoader = addressImageLoader;
            _featureSet = featureSet;
            _iconUrlImageCache = new SessionAwareKeyValueCache<string, ICrossImage>(sessionAwareCacheManager, StringComparer.OrdinalIgnoreCase);
            _iconUrlImageResourceNameCache = new SessionAwareKeyValueCache<string, string>(sessionAwareCacheManager, StringComparer.OrdinalIgnoreCase);
            _listIconPixelSizeLazy = new Lazy<int>(() => ConvertPointsToPixels(Dimensions.ListIconSize));
        }

        /// <summary>
        /// A null object yields null rather than an image.
        /// </summary>
        public ICrossImage GetDataObjectIcon(ICoreDataObject coreDataObject, ListSummary listSummary = null)
        {
            if (coreDataObject == null)
                return null;

            // An explicit list summary names the icon field (this version's object type definitions
            // hold no list summary); without one, the default icon field is read.
            var iconPropertyName = listSummary?.Icon;
            if (string.IsNullOrEmpty(iconPropertyName))
                iconPropertyName = FieldNames.DefaultIcon;

            // A missing icon value becomes the empty string, which resolves to an empty resource
            // name and is itself cached under the empty key.
            var iconReferenceUrl = coreDataObject[iconPropertyName].GetValue<string>() ?? String.Empty;

            // Addresses take a separate path that never downloads object-type icons.
            return coreDataObject.ObjectTypeName == ObjectTypeNames.Address
                ? GetAddressDataObjectIcon(coreDataObject, iconReferenceUrl)
                : GetDataObjectIcon(coreDataObject, iconReferenceUrl);
        }

        private ICrossImage GetAddressDataObjectIcon(ICoreDataObject coreDataObject, string iconReferenceUrl)
        {
            string iconResourceName;
            if (!_iconUrlImageResourceNameCache.TryGetValue(iconReferenceUrl, out iconResourceName))
            {
                bool _;
                // The missing-icon flag is discarded because the address path does not use
                // downloaded object-type icons.
                iconResourceName = ResolveIconResourceName(iconReferenceUrl, out _);
                _iconUrlImageResourceNameCache[iconReferenceUrl] = iconResourceName;
            }

            return _addressImageLoader.CreateListImage(coreDataObject.GGUID, iconResourceName);
        }

        /// <summary>
        /// On a cache miss the image is resolved, built and stored; the object passed at that point
        /// decides which type definition any download uses.
        /// </summary>
        private ICrossImage GetDataObjectIcon(ICoreDataObject coreDataObject, string iconReferenceUrl)
        {
            ICrossImage image;
            if (!_iconUrlImageCache.TryGetValue(iconReferenceUrl, out image))
            {
                bool isMissingDownloadableIcon;
                string iconResourceName = ResolveIconResourceName(iconReferenceUrl, out isMissingDownloadableIcon);
                image = CreateObjectTypeIcon(coreDataObject, iconResourceName, isMissingDownloadableIcon);
                _iconUrlImageCache[iconReferenceUrl] = image;
            }

            return image;
        }

        private ICrossImage CreateObjectTypeIcon(ICoreDataObject coreDataObject, string iconResourceName, bool isMissingDownloadableIcon)
        {
            ICrossImage image;
            // The download is tried only when the repository reported a missing object-type or
            // view icon; otherwise the built-in resource alone is used.
            if (isMissingDownloadableIcon && TryCreateDownloadedObjectTypeIcon(coreDataObject, iconResourceName, out image))
                return image;

            return CrossImage.FromResource(iconResourceName);
        }

        private bool TryCreateDownloadedObjectTypeIcon(ICoreDataObject coreDataObject, string fallbackIconResourceName, out ICrossImage image)
        {
            // The record icon hash comes from the object's own type definition, with each step
            // tolerating null; a null hash makes TryCreateDownloadedIcon return false.
            var recordIconHash = coreDataObject.ObjectTypeDefinition?.Icons?.RecordIcon?.Hash;
            return TryCreateDownloadedIcon(coreDataObject.ObjectTypeName, ObjectTypeIconType.Record, recordIconHash, fallbackIconResourceName, out image);
        }

        public ICrossImage GetViewIcon(ICoreViewObject coreViewObject)
        {
            if (coreViewObject == null)
                return null;

            // The URL is built from the type name and view kind, so all views of one type and kind
            // share a cached image.
            var iconReferenceUrl = IconReferenceUrls.GenerateViewIconUrl(coreViewObject.ObjectTypeName, coreViewObject.ViewKind);
            ICrossImage image;
            if (!_iconUrlImageCache.TryGetValue(iconReferenceUrl, out image))
            {
                bool isMissingDownloadableIcon;
                string iconResourceName = ResolveIconResourceName(iconReferenceUrl, out isMissingDownloadableIcon);
                image = CreateViewIcon(coreViewObject, iconResourceName, isMissingDownloadableIcon);
                _iconUrlImageCache[iconReferenceUrl] = image;
            }

            return image;
        }

        private ICrossImage CreateViewIcon(ICoreViewObject coreViewObject, string iconResourceName, bool isMissingDownloadableIcon)
        {
            ICrossImage image;
            if (isMissingDownloadableIcon && TryCreateDownloadedViewIcon(coreViewObject, iconResourceName, out image))
                return image;

            return CrossImage.FromResource(iconResourceName);
        }

        private bool TryCreateDownloadedViewIcon(ICoreViewObject coreViewObject, string fallbackIconResourceName, out ICrossImage image)
        {
            image = null;
            IObjectTypeDefinition objectTypeDefinition;
            // Unlike the data-object path, the type definition is looked up in the repository by
            // name; an unknown type returns false and leads to the resource icon.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(coreViewObject.ObjectTypeName, out objectTypeDefinition))
                return false;

            var viewIconHash = objectTypeDefinition?.Icons?.ViewIcon?.Hash;
            return TryCreateDownloadedIcon(coreViewObject.ObjectTypeName, ObjectTypeIconType.View, viewIconHash, fallbackIconResourceName, out image);
        }

        /// <summary>
        /// An empty or null URL returns an empty name with the flag false, without asking the
        /// repository. Otherwise the flag is true only when the repository reports the reference as
        /// missing and its type is ObjectType or View; other reference types never download.
        /// </summary>
        private string ResolveIconResourceName(string iconReferenceUrl, out bool isMissingDownloadableIcon)
        {
            isMissingDownloadableIcon = false;
            if (String.IsNullOrEmpty(iconReferenceUrl))
                return String.Empty;

            IconReferenceType iconType;
            bool isMissingIconReference;
            var iconResourceName = _iconNameRepository.GetIconNameForIconReferenceUrl(iconReferenceUrl, out iconType, out isMissingIconReference);
            isMissingDownloadableIcon = isMissingIconReference && (iconType == IconReferenceType.ObjectType || iconType == IconReferenceType.View);

            return iconResourceName;
        }

        private bool TryCreateDownloadedIcon(ObjectTypeName objectTypeName, ObjectTypeIconType iconType, string iconHash, string fallbackIconResourceName, out ICrossImage image)
        {
            image = null;
            // With no hash or an unavailable ListIconDownloading feature there is no download, and
            // the caller falls back to the resource.
            if (string.IsNullOrEmpty(iconHash) || !_featureSet.ListIconDownloading.IsAvailable)
                return false;

            // The built-in name is the source tried after the download, as with the app-icon images.
            var lazyIconFile = new AsyncLazy<ICrossPlatformFile>(() => LoadIconAsync(objectTypeName, iconType, iconHash));
            image = new CrossImageBuilder().AddImageFileTask(() => lazyIconFile.Value).AddImageResource(fallbackIconResourceName).Build();
            return true;
        }

        private Task<ICrossPlatformFile> LoadIconAsync(ObjectTypeName objectTypeName, ObjectTypeIconType iconType, string iconHash)
        {
            // Example: hash H at 32 pixels gives H_32.png. The name holds neither the type nor the
            // icon kind, so two icons with the same hash and size share one cached file.
            string fileName = $"{iconHash}_{_listIconPixelSizeLazy.Value}.png";
            return LoadImageAsync(fileName, () => LoadIconFromBackendAsync(objectTypeName, iconType, _listIconPixelSizeLazy.Value));
        }

        /// <summary>
        /// Width and height are both the list icon size, asking for a square icon.
        /// </summary>
        private Task<Stream> LoadIconFromBackendAsync(ObjectTypeName objectTypeName, ObjectTypeIconType iconType, int size)
        {
            return _backend.GetObjectTypeIcon(objectTypeName, iconType, size, size);
        }
    }
}

/*
 * Builds icon images by asking the resolver registered for the icon's type for a description. It
 * then layers up to three things into one builder: a file loaded from local storage or the
 * backend, an optional special-image delegate, and a bundled fallback resource. Pixel sizes come
 * from a per-type point size that is converted once and remembered per point value. Built images
 * enter a session-aware per-icon cache only when no special delegate was involved, so images with
 * dynamic layers are rebuilt on every call.
 */
using VelreRa.Caching;
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources.Icons;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class IconImageProvider : CachedImageProviderBase, IIconImageProvider
    {
        private readonly IImageProviders _imageProviders;
        private readonly IIconResolvers _iconResolvers;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IFeatureSet _featureSet;
        private readonly IBackend _backend;
        private readonly SessionAwareKeyValueCache<CrossIcon, ICrossImage> _iconCache;
        /// <summary>
        /// Types missing here get a pixel size of 0 instead of failing. List-style types share the
        /// list size; list fields use the smaller field size.
        /// </summary>
        private readonly IDictionary<CrossIconType, double> _iconSizes = new Dictionary<CrossIconType, double>
        {
            {CrossIconType.Action, Dimensions.ListIconSize},
            {CrossIconType.ObjectType, Dimensions.ListIconSize},
            {CrossIconType.DataObject, Dimensions.ListIconSize},
            {CrossIconType.Views, Dimensions.ListIconSize},
            {CrossIconType.ListField, Dimensions.FieldIconSize}
        };

        /// <summary>
        /// Keyed by point size rather than icon type, so the types that share the list size are
        /// converted only once.
        /// </summary>
        private readonly IDictionary<double, int> _iconPixelSizeCache = new Dictionary<double, int>();

        protected override string[] StorageFolder { get; } = new[] { "PlatformIcons" };

        public IconImageProvider(IImageProviders imageProviders, IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository, ISessionAwareCacheManager sessionAwareCacheManager,
            IIconResolvers iconResolvers, IServerFeatureSet serverFeatureSet, IFeatureSet featureSet, IBackend backend) :
            base(deviceDependentSizeCalculator, storageItemRepository)
        {
            _imageProviders = imageProviders;
            _iconResolvers = iconResolvers;
            _serverFeatureSet = serverFeatureSet;
            _featureSet = featureSet;
            _backend = backend;
            _iconCache = new SessionAwareKeyValueCache<CrossIcon, ICrossImage>(sessionAwareCacheManager);
        }

        public ICrossImage GetImage(CrossIcon icon, IconImageOptions options = IconImageOptions.Default)
        {
            if (icon == null)
            {
                return null;
            }

            // A miss, or an image that was never stored because it was not cacheable, leads to a
            // fresh build every time.
            if (!_iconCache.TryGetValue(icon, out var image))
            {
                var cacheable = false;
                image = CreateImage(icon, options, out cacheable);

                if (cacheable)
                {
                    _iconCache[icon] = image;
                }
            }

            return image;
        }

        private ICrossImage CreateImage(CrossIcon icon, IconImageOptions options, out bool cacheable)
        {
            var imageBuilder = new CrossImageBuilder();

            var iconPixelSize = GetIconPixelSize(icon);
            var iconResolver = _iconResolvers.GetIconResolver(icon.Type);
            // Passes the server-side download flag and the local preference for remote images; the
            // resolver decides how they combine into the description.
            var iconDescription = iconResolver.GetIconDescription(icon, iconPixelSize, _serverFeatureSet.CraftyIconDownloading.IsAvailable,
                _featureSet.PreferRemoteIconImages.IsAvailable);

            // Clearing the delegate here does not make the result cacheable; images built with
            // this option are kept out of the per-icon cache below.
            if (options.HasFlag(IconImageOptions.NoSpecialImages))
            {
                iconDescription.SpecialImageDelegate = null;
            }

            // With a file name, the file is the first layer. When a special delegate follows, the
            // file is flagged Overlay and the fallback resource Background; otherwise neither
            // layer carries a flag.
            if (!string.IsNullOrEmpty(iconDescription.ImageName))
            {
                // The backend fetch is deferred: LoadImageAsync receives a factory that downloads
                // at the same pixel size only when no stored file exists.
                imageBuilder.AddImageFileTask(() => LoadImageAsync(iconDescription.ImageName,
                    async () => await iconResolver.LoadRemoteIconAsync(_backend, icon, iconPixelSize)),
                    iconDescription.SpecialImageDelegate != null ? CrossImageLoaderFlags.Overlay : CrossImageLoaderFlags.None);

                iconDescription.SpecialImageDelegate?.Invoke(_imageProviders, imageBuilder);

                if (!string.IsNullOrEmpty(iconDescription.FallbackResourceName))
                {
                    imageBuilder.AddImageResource(iconDescription.FallbackResourceName,
                        iconDescription.SpecialImageDelegate != null ? CrossImageLoaderFlags.Background : CrossImageLoaderFlags.None);
                }
            }
            else
            {
                // Without a file name, the fallback resource comes first and becomes the Overlay
                // when a special delegate paints beneath it.
                if (!string.IsNullOrEmpty(iconDescription.FallbackResourceName))
                {
                    imageBuilder.AddImageResource(iconDescription.FallbackResourceName,
                        iconDescription.SpecialImageDelegate != null ? CrossImageLoaderFlags.Overlay : CrossImageLoaderFlags.None);
                }

                iconDescription.SpecialImageDelegate?.Invoke(_imageProviders, imageBuilder);
            }

            // Example: an address data-object icon with a GUID yields a delegate, so it is never
            // cached. A plain object-type icon without a delegate is cached under the icon key.
            cacheable = iconDescription.SpecialImageDelegate == null && !options.HasFlag(IconImageOptions.NoSpecialImages);

            return imageBuilder.Build();
        }

        private int GetIconPixelSize(CrossIcon icon)
        {
            if (!_iconSizes.TryGetValue(icon.Type, out var iconSize))
            {
                // Unlisted types still get an image built, but with a pixel size of 0 passed to
                // the resolver.
                return 0;
            }

            if (!_iconPixelSizeCache.TryGetValue(iconSize, out var iconPixelSize))
            {
                // ConvertPointsToPixels comes from the base class and depends on the device size
                // calculator handed to its constructor.
                iconPixelSize = ConvertPointsToPixels(iconSize);
                _iconPixelSizeCache[iconSize] = iconPixelSize;
            }

            return iconPixelSize;
        }
    }
}

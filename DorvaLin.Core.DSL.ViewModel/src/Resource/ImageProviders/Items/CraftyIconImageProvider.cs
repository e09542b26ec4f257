/*
 * Builds icon images for crafty icons: a resolver chosen by the icon's type turns the icon into a
 * descriptor, and CreateImage chains the descriptor's sources in a CrossImageBuilder. These
 * sources are a downloadable remote icon file, an optional caller-supplied special image delegate
 * and a bundled resource. The plain GetImage overload caches its results per session. The overload
 * that takes a delegate builds a fresh image on every call. The server and client feature flags
 * are read each time an image is built and passed to the resolver, so they decide which descriptor
 * fields it fills.
 */
using System;
using VelreRa.Storage;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.Files.Resources.CraftyIcons;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class CraftyIconImageProvider : ICraftyIconImageProvider, IIconImageProvider<CrossCraftyIcon>
    {
        private readonly IImageProviders _imageProviders;
        private readonly ICraftyIconResolvers _craftyIconResolvers;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IFeatureSet _featureSet;
        private readonly IBackend _backend;
        private readonly DorvaLin.Core.Storage.Files.Resources.IResourceFileStorage _resourceFileStorage;
        /// <summary>
        /// Session-aware cache keyed by the icon object; only the plain GetImage overload reads or
        /// writes it.
        /// </summary>
        private readonly SessionAwareKeyValueCache<CrossIcon, ICrossImage> _iconCache;
        
        public CraftyIconImageProvider(IImageProviders imageProviders, ISessionAwareCacheManager sessionAwareCacheManager, ICraftyIconResolvers craftyIconResolvers, IServerFeatureSet serverFeatureSet, IFeatureSet featureSet, IBackend backend, DorvaLin.Core.Storage.Files.Resources.IResourceFileStorage resourceFileStorage)
        {
            _imageProviders = imageProviders;
            _craftyIconResolvers = craftyIconResolvers;
            _serverFeatureSet = serverFeatureSet;
            _featureSet = featureSet;
            _backend = backend;
            _resourceFileStorage = resourceFileStorage;
            _iconCache = new SessionAwareKeyValueCache<CrossIcon, ICrossImage>(sessionAwareCacheManager);
        }

        public ICrossImage GetImage(CrossCraftyIcon icon, IconImageOptions options = IconImageOptions.Default)
        {
            if (icon == null)
            {
                return null;
            }

            // On a miss the image is built with no special delegate, so CreateImage always reports
            // it cacheable and every image built here is stored.
            if (!_iconCache.TryGetValue(icon, out var image))
            {
                var cacheable = false;
                image = CreateImage(icon, null, options, out cacheable);

                if (cacheable)
                {
                    _iconCache[icon] = image;
                }
            }

            return image;
        }

        /// <summary>
        /// The result depends on the caller's delegate, so this overload neither reads nor fills
        /// the cache and discards the cacheable flag.
        /// </summary>
        public ICrossImage GetImage(CrossCraftyIcon icon, SpecialIconImageDelegate specialImageDelegate, IconImageOptions options = IconImageOptions.Default)
        {
            if (icon == null)
            {
                return null;
            }

            return CreateImage(icon, specialImageDelegate, options, out var cacheable);
        }

        private ICrossImage CreateImage(CrossCraftyIcon icon, SpecialIconImageDelegate specialImageDelegate, IconImageOptions options, out bool cacheable)
        {
            var imageBuilder = new CrossImageBuilder();
            // The descriptor may carry a RemoteIcon, a ResourceName, both or neither; with
            // neither, the builder gets only what the delegate adds.
            var descriptor = _craftyIconResolvers.GetIconResolver(icon.Type)
                                                 .GetIconDescriptor(icon,
                                                                    _serverFeatureSet.CraftyIconDownloading.IsAvailable,
                                                                    _featureSet.PreferRemoteIconImages.IsAvailable);

            // Dropping the delegate here, before any loader flags are chosen, makes the chain
            // identical to the plain case.
            if (options.HasFlag(IconImageOptions.NoSpecialImages))
            {
                specialImageDelegate = null;
            }

            // The file is only looked up when the descriptor names one; if the lookup yields null,
            // the else branch is used instead.
            var remoteIconFile = descriptor.RemoteIcon != null ? _resourceFileStorage.CraftyIcons.Get(descriptor.RemoteIcon) : null;
            if (remoteIconFile != null)
            {
                // With a delegate the order is remote file, then special sources, then resource;
                // the resource's Stop flag keeps it to a fallback when an earlier source already
                // loaded. Without a delegate, every flag is None.
                imageBuilder.AddImageFileTask(() => remoteIconFile.GetStorageFileAsync(_backend),
                                              specialImageDelegate != null ? CrossImageLoaderFlags.ContinueWithNextSourceAfterLoading : CrossImageLoaderFlags.None);

                specialImageDelegate?.Invoke(_imageProviders, imageBuilder);

                if (!string.IsNullOrEmpty(descriptor.ResourceName))
                {
                    imageBuilder.AddImageResource(descriptor.ResourceName,
                                                  specialImageDelegate != null ? CrossImageLoaderFlags.StopBeforeLoadingIfAPreviousSourceIsLoaded : CrossImageLoaderFlags.None);
                }
            }
            else
            {
                // Without a remote file, the resource comes first and, when a delegate is present,
                // loading continues on to the special sources it adds.
                if (!string.IsNullOrEmpty(descriptor.ResourceName))
                {
                    imageBuilder.AddImageResource(descriptor.ResourceName, specialImageDelegate != null
                                                                               ? CrossImageLoaderFlags.ContinueWithNextSourceAfterLoading
                                                                               : CrossImageLoaderFlags.None);
                }

                specialImageDelegate?.Invoke(_imageProviders, imageBuilder);
            }

            // True only when no special delegate took part; for example, NoSpecialImages makes it
            // true even if a delegate was passed.
            cacheable = specialImageDelegate == null;
            return imageBuilder.Build();
        }
    }
}

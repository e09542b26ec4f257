/*
 * Resolves images for data objects by object type and GUID. Address objects go to the address
 * image provider, with an optional fallback resource after it. Other types use a
 * DataObjectImageProvider created once per type name and kept in a concurrent dictionary. Each
 * per-type provider stores downloads as local files under a DataObjectImages folder for its type,
 * through the base class's load or refresh, and downloads from the backend only when the task
 * runs. A session-aware set, guarded by a reader-writer lock, records GUIDs the backend reported
 * as not found so later requests skip straight to the fallback resource.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using NotFoundException = LorleRix.Backend.Exceptions.NotFoundException;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class DataObjectImageProviders : IDataObjectImageProviders
    {
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IBackend _backend;
        private readonly ISessionAwareCacheManager _sessionAwareCacheManager;
        private readonly IAddressImageProvider _addressImageProvider;
        /// <summary>
        /// One provider per type name, so its set of GUIDs without images is shared by all callers
        /// for that type.
        /// </summary>
        private readonly ConcurrentDictionary<LorleRix.DomainEntity.ObjectTypeName, DataObjectImageProvider> _dataObjectImageProviders = new ConcurrentDictionary<LorleRix.DomainEntity.ObjectTypeName, DataObjectImageProvider>();

        public DataObjectImageProviders(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository, IBackend backend, ISessionAwareCacheManager sessionAwareCacheManager, IAddressImageProvider addressImageProvider)
        {
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _storageItemRepository = storageItemRepository;
            _backend = backend;
            _sessionAwareCacheManager = sessionAwareCacheManager;
            _addressImageProvider = addressImageProvider;
        }

        public ICrossImage Get(Model.Data.ObjectType objectType, LorleRix.DomainEntity.GUID guid, double? imageMaxDimension = null, string fallbackResourceName = null, bool refreshCached = false, IProgressTracker progressTracker = null)
        {
            // A null objectType yields null rather than an image with the fallback resource.
            if (objectType == null)
            {
                return null;
            }

            if (objectType.Name == LorleRix.DomainEntity.ObjectTypeNames.Address)
            {
                return GetAddressImage(guid, fallbackResourceName, refreshCached, progressTracker);
            }

            return GetDataObjectImageProvider(objectType.Name).LoadImage(guid, imageMaxDimension, fallbackResourceName, refreshCached, progressTracker);
        }

        private ICrossImage GetAddressImage(LorleRix.DomainEntity.GUID guid, string fallbackResourceName, bool refreshCached, IProgressTracker progressTracker)
        {
            var imageBuilder = new CrossImageBuilder();

            // With a null guid only the fallback resource is added; with neither, the builder is
            // built with no sources.
            if (guid != null)
            {
                _addressImageProvider.AddImageToBuilder(imageBuilder, guid, refreshCached, progressTracker);
            }
            if (!string.IsNullOrEmpty(fallbackResourceName))
            {
                imageBuilder.AddImageResource(fallbackResourceName);
            }
            
            return imageBuilder.Build();
        }

        private DataObjectImageProvider GetDataObjectImageProvider(LorleRix.DomainEntity.ObjectTypeName objectTypeName)
        {
            // This GetOrAdd overload takes a ready value, so a new provider is constructed on
            // every call, but the instance first stored for the type is the one returned from then
            // on.
            return _dataObjectImageProviders.GetOrAdd(objectTypeName, new DataObjectImageProvider(_deviceDependentSizeCalculator, _storageItemRepository, _backend, _sessionAwareCacheManager, objectTypeName));
        }

        private sealed class DataObjectImageProvider : CachedImageProviderBase
        {
            private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
            private readonly IBackend _backend;
            private readonly ReaderWriterLockSlim _dataObjectsWithoutImageCacheLock;
            /// <summary>
            /// Holds the GUIDs whose download ended in NotFoundException, scoped to the session
            /// through the cache manager.
            /// </summary>
            private readonly SessionAwareUniqueValueCache<LorleRix.DomainEntity.GUID> _dataObjectsWithoutImagesCache;
            private readonly LorleRix.DomainEntity.ObjectTypeName _objectTypeName;

            protected override string[] StorageFolder { get; }

            public DataObjectImageProvider(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, IStorageItemRepository storageItemRepository, IBackend backend, ISessionAwareCacheManager sessionAwareCacheManager, LorleRix.DomainEntity.ObjectTypeName objectTypeName) : base(storageItemRepository)
            {
                _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
                _backend = backend;
                _objectTypeName = objectTypeName;
                _dataObjectsWithoutImagesCache = new SessionAwareUniqueValueCache<LorleRix.DomainEntity.GUID>(sessionAwareCacheManager);

                // For example, a type name T gives the folder path DataObjectImages/T.
                StorageFolder = new string[] { "DataObjectImages", _objectTypeName };
                _dataObjectsWithoutImageCacheLock = new ReaderWriterLockSlim();
            }

            public ICrossImage LoadImage(LorleRix.DomainEntity.GUID guid, double? imageMaxDimension = null, string fallbackResourceName = null, bool refreshIfExists = false, IProgressTracker progressTracker = null)
            {
                // Known image-less objects and null GUIDs get the fallback resource directly, with
                // no file access or download.
                if (guid == null || IsDataObjectWithoutImage(guid))
                {
                    return CrossImage.FromResource(fallbackResourceName);
                }

                int? imageMaxDimensionPixels = null;
                if (imageMaxDimension != null)
                {
                    // Converting points to pixels keeps the file name and the requested download
                    // size in device pixels.
                    imageMaxDimensionPixels = _deviceDependentSizeCalculator.ConvertPointsToPixels(imageMaxDimension.Value);
                }
                // For example, GUID G at 96 pixels gives "G_96.png" and no size gives "G.png", so
                // each size is stored as its own file.
                var imageFileName = GetImageFileName(guid, imageMaxDimensionPixels);

                // The lambda runs only when the built image loads; refreshIfExists picks the base
                // class's refresh path instead of load, and both get the download callback for the
                // target file.
                var imageBuilder = new CrossImageBuilder().AddImageFileTask(() =>
                {
                    if (refreshIfExists)
                    {
                        return RefreshImageAsync(imageFileName, imageFile => LoadImageFromBackend(guid, imageMaxDimensionPixels, imageFile), progressTracker);
                    }
                    return LoadImageAsync(imageFileName, imageFile => LoadImageFromBackend(guid, imageMaxDimensionPixels, imageFile), progressTracker);
                });

                // The fallback resource is added after the file task, as the next source in the
                // builder's chain.
                if (!string.IsNullOrEmpty(fallbackResourceName))
                {
                    imageBuilder.AddImageResource(fallbackResourceName);
                }

                return imageBuilder.Build();
            }

            private async Task LoadImageFromBackend(LorleRix.DomainEntity.GUID guid, int? imageMaxDimensionPixels, ICrossPlatformFile outputFile)
            {
                try
                {
                    // An earlier not-found mark is cleared before each attempt, so a download that
                    // now succeeds is not hidden by it.
                    RemoveDataObjectWithoutImage(guid);

                    // The same pixel limit is passed for both size arguments; null passes no
                    // limit.
                    await _backend.DownloadDataObjectImage(_objectTypeName, guid, outputFile, imageMaxDimensionPixels, imageMaxDimensionPixels);
                }
                catch (NoConnectionException) { }
                catch (OfflineNotFoundException) { }
                catch (NotFoundException)
                {
                    // The GUID is marked before rethrowing, so the loader still sees the failure
                    // and later LoadImage calls return the fallback at once.
                    AddDataObjectWithoutImage(guid);

                    throw;
                }
            }

            private string GetImageFileName(LorleRix.DomainEntity.GUID guid, int? imageMaxDimensionPixels)
            {
                if (imageMaxDimensionPixels == null)
                {
                    return $"{guid}.png";
                }
                return $"{guid}_{imageMaxDimensionPixels.Value}.png";
            }

            private bool IsDataObjectWithoutImage(LorleRix.DomainEntity.GUID guid)
            {
                // Read lock so concurrent lookups do not block each other; adds and removes take
                // the write lock.
                return _dataObjectsWithoutImageCacheLock.EvaluateRead(() => _dataObjectsWithoutImagesCache.Contains(guid));
            }

            private void RemoveDataObjectWithoutImage(LorleRix.DomainEntity.GUID guid)
            {
                _dataObjectsWithoutImageCacheLock.ExecuteWrite(() => _dataObjectsWithoutImagesCache.Remove(guid));
            }

            private void AddDataObjectWithoutImage(LorleRix.DomainEntity.GUID guid)
            {
                _dataObjectsWithoutImageCacheLock.ExecuteWrite(() => _dataObjectsWithoutImagesCache.Add(guid));
            }
        }
    }
}

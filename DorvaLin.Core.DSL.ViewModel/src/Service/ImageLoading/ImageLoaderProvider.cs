/*
 * Creates one instance of each of the four image loaders from a shared set of dependencies and
 * exposes them as read-only properties, so everything using this provider shares those instances
 * and their caches. The address loader is built before the list icon loader, because the list icon
 * loader receives it and passes address rows to it.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public class ImageLoaderProvider : IImageLoaderProvider
    {
        public IAppIconLoader AppIconLoader { get; }
        public IListIconLoader ListIconLoader { get; }
        public IAddressImageLoader AddressImageLoader { get; }
        public IProductImageLoader ProductImageLoader { get; }

        public ImageLoaderProvider(
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository,
            IDeviceInfoProvider deviceInfoProvider,
            IBackend backend,
            IFeatureSet featureSet,
            ISessionAwareCacheManager sessionAwareCacheManager,
            IIconNameRepository iconNameRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            // Argument order differs between these constructors: after the storage repository,
            // AppIconLoader takes device info then backend, while AddressImageLoader and
            // ProductImageLoader take backend first.
            AppIconLoader = new AppIconLoader(deviceDependentSizeCalculator, storageItemRepository, deviceInfoProvider, backend, featureSet, sessionAwareCacheManager);
            AddressImageLoader = new AddressImageLoader(deviceDependentSizeCalculator, storageItemRepository, backend, deviceInfoProvider, featureSet, sessionAwareCacheManager);
            ProductImageLoader = new ProductImageLoader(deviceDependentSizeCalculator, storageItemRepository, backend, sessionAwareCacheManager, deviceInfoProvider);
            ListIconLoader = new ListIconLoader(
                deviceDependentSizeCalculator,
                storageItemRepository,
                iconNameRepository,
                sessionAwareCacheManager,
                backend,
                objectTypeDefinitionRepository,
                AddressImageLoader,
                featureSet);
        }
    }
}

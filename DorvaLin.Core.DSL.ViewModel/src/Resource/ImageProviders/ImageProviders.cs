/*
 * Builds the image providers the view model uses and routes each icon request to one of them. The
 * constructor creates the address provider first and hands it to the data-object providers. It
 * also creates the crafty icon provider before the data-object icon provider that wraps it.
 * GetIconImage then picks a provider by the icon's runtime type.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Resources;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using CrossDataObjectIcon = DorvaLin.Core.Framework.Common.Resources.CrossDataObjectIcon;
using CrossTagIcon = DorvaLin.Core.Framework.Common.Resources.CrossTagIcon;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders
{
    public class ImageProviders : IImageProviders
    {
        #region fields

        private readonly ICraftyIconImageProvider _craftyIconImageProvider;
        private readonly DataObjectIconImageProvider _dataObjectIconImageProvider;
        private readonly TagIconImageProvider _tagIconImageProvider;

        #endregion

        public IAddressImageProvider AddressImages { get; }
        public IDataObjectImageProviders DataObjectImages { get; }

        public ImageProviders(IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IStorageItemRepository storageItemRepository,
            IDeviceInfoProvider deviceInfoProvider,
            IBackend backend,
            IServerFeatureSet serverFeatureSet,
            IFeatureSet featureSet,
            ISessionAwareCacheManager sessionAwareCacheManager,
            ICraftyIconResolvers craftyIconResolvers,
            IImageManipulationService imageManipulationService,
            IResourceFileStorage resourceFileStorage)
        {
            AddressImages = new AddressImageProvider(
                deviceDependentSizeCalculator,
                storageItemRepository,
                backend, deviceInfoProvider,
                featureSet, sessionAwareCacheManager);

            // Takes AddressImages, so this must stay after that assignment; if moved above it,
            // this provider would receive null.
            DataObjectImages = new DataObjectImageProviders(deviceDependentSizeCalculator,
                storageItemRepository,
                backend, sessionAwareCacheManager,
                AddressImages);

            // Receives this aggregate while its constructor is still running, so
            // _dataObjectIconImageProvider and _tagIconImageProvider are still null at that
            // moment.
            _craftyIconImageProvider = new CraftyIconImageProvider(this,
                sessionAwareCacheManager,
                craftyIconResolvers,
                serverFeatureSet,
                featureSet,
                backend,
                resourceFileStorage);
            // Delegates to the crafty icon provider, so it must be created after that provider.
            _dataObjectIconImageProvider = new DataObjectIconImageProvider(_craftyIconImageProvider);
            _tagIconImageProvider = new TagIconImageProvider(
                sessionAwareCacheManager,
                deviceDependentSizeCalculator,
                storageItemRepository,
                backend,
                imageManipulationService, serverFeatureSet);
        }

        public ICrossImage GetIconImage(CrossIcon icon, IconImageOptions options = IconImageOptions.Default)
        {
            // A null icon, or any type not listed below, matches no case and yields null, which
            // callers have to handle.
            switch (icon)
            {
                case CrossCraftyIcon craftyIcon:
                    return _craftyIconImageProvider.GetImage(craftyIcon, options);
                case CrossDataObjectIcon dataObjectIcon:
                    return _dataObjectIconImageProvider.GetImage(dataObjectIcon, options);
                case CrossTagIcon tagIcon:
                    return _tagIconImageProvider.GetImage(tagIcon, options);
                default:
                    return null;
            }
        }
    }
}

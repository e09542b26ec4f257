/*
 * Groups the four image loaders: app icons, list icons, address images and product images.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public interface IImageLoaderProvider
    {
        IAppIconLoader AppIconLoader { get; }
        IListIconLoader ListIconLoader { get; }
        IAddressImageLoader AddressImageLoader { get; }
        IProductImageLoader ProductImageLoader { get; }
    }
}

using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    /// <summary>
    /// Interface for abstracting Product Image retrieval and manipulation.
    /// </summary>
    public interface IProductImageProvider
    {
        /// <summary>
        /// Loads a product image.
        /// </summary>
        /// <param name="productGuid">Product guid.</param>
        /// <param name="refreshIfExists">Optional: Perform a fresh retrieval ignoring the cached value. Default: false</param>
        /// <param name="progressTracker">Optional progress tracker. Default: null</param>
        /// <returns>Cross image containing the image. If the image is not found, an empty cross image is returned.</returns>
        ICrossImage LoadImage(GUID productGuid, bool refreshIfExists = false, IProgressTracker progressTracker = null);
    }
}

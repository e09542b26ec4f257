using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources.Icons;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    /// <summary>
    /// Interface for abstracting generic Icon Image retrieval.
    /// </summary>
    public interface IIconImageProvider
    {
        /// <summary>
        /// Gets an icon image without any custom icon and runtime data merging.
        /// </summary>
        /// <param name="icon">The cross icon to fetch the image from.</param>
        /// <param name="options">View options for the icon.</param>
        /// <returns>Image object or null.</returns>
        ICrossImage GetImage(CrossIcon icon, IconImageOptions options = IconImageOptions.Default);
    }
}

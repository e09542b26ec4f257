using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources.Icons;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers
{
    /// <summary>
    /// Delegate that will be called when a special icon should be displayed.
    /// </summary>
    /// <param name="imageProviders">All image providers.</param>
    /// <param name="imageBuilder">A ready-to-use image builder in order to draw images.</param>
    public delegate void SpecialIconImageDelegate(IImageProviders imageProviders, CrossImageBuilder imageBuilder);
    
    /// <summary>
    /// Interface to abstract icon resolving features. 
    /// </summary>
    public interface IIconResolver
    {
        /// <summary>
        /// Resolve a cross icon description.
        /// </summary>
        /// <param name="icon">The icon to resolve.</param>
        /// <param name="iconPixelSize">The size of the icon.</param>
        /// <param name="iconDownloadingSupported">Set to true if the server supports icon downloads.</param>
        /// <param name="preferRemoteIcons">Set to true if a remote referenced icon should be preferred over local generic icons.</param>
        /// <returns>A description which icon in which size and optionally a callback for a special icon image rendering.</returns>
        (string IconCacheKey, SpecialIconImageDelegate SpecialImageDelegate, string ResourceName) GetIconDescription(CrossIcon icon, int iconPixelSize, bool iconDownloadingSupported, bool preferRemoteIcons);

        /// <summary>
        /// Loads a remote icon representation for the given icon.
        ///
        /// Depending in the type of icon, different icon strategies will load the icon, be resized and downloaded.
        /// </summary>
        /// <param name="backend">The backend to download the remote icon, if nescessary.</param>
        /// <param name="icon">The icon which be loaded.</param>
        /// <param name="iconPixelSize">The size of the icon.</param>
        /// <returns>A stream possible null on failure or the remote referenced icon can't be found.</returns>
        Task<Stream> LoadRemoteIconAsync(IBackend backend, CrossIcon icon, int iconPixelSize);
    }
}

using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface ILoginPictureProvider
    {
        HeroStretchMode HeroStretchMode { get; }
        /// <summary>
        /// Check this before calling GetHeroAsync.
        /// </summary>
        bool HasHeroImage { get; }

        /// <summary>
        /// Gets the hero image (e.g. the big image that fills the whole sceen) image. 
        /// This call is performed in the async-thread.
        /// </summary>
        Task<ICrossImage> GetHeroAsync();

        Task<ICrossImage> GetLogoAsync();

        /// <summary>
        /// Downloads the images for the Login from the server.
        /// </summary>
        Task DownloadNewLoginImagesAsync();
    }
}

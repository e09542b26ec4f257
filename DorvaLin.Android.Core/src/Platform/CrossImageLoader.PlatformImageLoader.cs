using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Platform
{
    public partial class CrossImageLoader
    {
        /// <summary>
        /// The image loader as the Android code asks the container for it (CrossImageLoader.Instance); the
        /// registry maps it onto the ICrossImageLoader registration.
        /// </summary>
        public interface IPlatformImageLoader : ICrossImageLoader
        {
        }
    }
}

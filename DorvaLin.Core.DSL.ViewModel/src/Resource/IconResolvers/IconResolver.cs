/*
 * Declares the steps each resolver supplies and combines them in GetIconDescription into one
 * answer. That answer holds a local resource name, an optional special image delegate, and a
 * remote cache key that is set only when a remote icon should be used.
 */
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    public abstract class IconResolver : IIconResolver {
        public abstract string FallbackResourceName { get; }

        public abstract (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon);
        public abstract SpecialIconImageDelegate GetSpecialImageDelegate(Framework.Common.Resources.Icons.CrossIcon icon);
        public abstract (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize);
        public abstract Task<Stream> LoadRemoteIconAsync(IBackend backend, Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize);

        /// <summary>
        /// An icon with no parameters gets the fallback resource without the subclass being called.
        /// The remote path is checked only when downloading is supported and either remote icons
        /// are preferred or the local lookup fell back. The resource name is returned in both
        /// cases.
        /// </summary>
        public (string IconCacheKey, SpecialIconImageDelegate SpecialImageDelegate, string ResourceName)
            GetIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize, bool iconDownloadingSupported, bool preferRemoteIcons) {
            (string ResourceName, bool IsFallback) resourceIconDescription = icon.ParameterCount == 0 ? (FallbackResourceName, true) : GetResourceIconDescription(icon);
            var specialImageDelegate = GetSpecialImageDelegate(icon);
            if (iconDownloadingSupported) {
                if (preferRemoteIcons || resourceIconDescription.IsFallback) {
                    var remoteIconDescription = GetRemoteIconDescription(icon, iconPixelSize);
                    if (remoteIconDescription.IsRemoteIconAvailable) {
                        return (remoteIconDescription.IconCacheKey, specialImageDelegate, resourceIconDescription.ResourceName);
                    }
                }
            }

            // Reached when no remote icon applies, so the cache key is null and only the local
            // resource name and delegate are returned.
            return (null, specialImageDelegate, resourceIconDescription.ResourceName);
        }
    }
}

/*
 * Maps a field icon to a local resource whose name is built from the icon's second parameter. It
 * never offers a remote icon or a special image, so the shared description logic always yields a
 * null cache key for field icons.
 */
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    public class FieldIconResolver : IconResolver {
        public override string FallbackResourceName => @"fieldicon_square";

        public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) {
            // The fallback is returned with IsFallback set when there are fewer than two
            // parameters, when the first parameter is not the expected namespace, or when the
            // second parameter is empty.
            if (icon.ParameterCount < 2) return (FallbackResourceName, true);
            var namespaceParameter = icon.Parameters[0];
            var resourceNameParameter = icon.Parameters[1];
            if (namespaceParameter != @"smartdesign.base" || string.IsNullOrEmpty(resourceNameParameter))
                return (FallbackResourceName, true);
            // The name is lower-cased and hyphens become underscores, so "Check-Box" becomes
            // "fieldicon_check_box".
            var resourceName = "fieldicon_" + resourceNameParameter.ToLowerInvariant().Replace('-', '_');
            return (resourceName, false);
        }

        public override SpecialIconImageDelegate GetSpecialImageDelegate(Framework.Common.Resources.Icons.CrossIcon icon) => null;

        public override (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) =>
            (false, null);

        public override Task<Stream> LoadRemoteIconAsync(IBackend backend, Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) =>
            Task.FromResult<Stream>(null);
    }
}

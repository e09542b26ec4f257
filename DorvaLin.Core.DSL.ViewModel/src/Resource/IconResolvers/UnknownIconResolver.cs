/*
 * Base for icons of unrecognised type. It always reports its fallback resource and offers no
 * special image and no remote icon, so the classic and duotone subclasses differ only in the
 * fallback name.
 */
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    public abstract class UnknownIconResolver : IconResolver {
        /// <summary>
        /// Because no remote icon is ever available, IsFallback being true here still leads to a
        /// null cache key in GetIconDescription.
        /// </summary>
        public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) => (FallbackResourceName, true);
        public override SpecialIconImageDelegate GetSpecialImageDelegate(Framework.Common.Resources.Icons.CrossIcon icon) => null;

        public override (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) =>
            (false, null);

        public override Task<Stream> LoadRemoteIconAsync(IBackend backend, Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) =>
            Task.FromResult<Stream>(null);

        public class UnknownClassicIconResolver : UnknownIconResolver {
            public override string FallbackResourceName => @"item_icon_unknown";
        }

        public class UnknownDuotoneIconResolver : UnknownIconResolver {
            public override string FallbackResourceName => @"item_icon_unknown_duotone";
        }
    }
}

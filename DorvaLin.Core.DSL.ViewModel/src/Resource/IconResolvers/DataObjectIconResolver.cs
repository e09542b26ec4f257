/*
 * Lets data-object icons reuse the object-type resolver it wraps. Resource names, fallback names,
 * remote descriptions and remote loads are all delegated after the icon is rewritten as an
 * object-type icon. That icon is built from parameter 0, the type, and from parameter 2, the
 * format, when at least three parameters exist. The one piece of logic of its own is the
 * special-image delegate: for address icons whose parameter 1 parses as a GUID, it adds that
 * address's list image to the builder.
 */
using VelreRa.Extensions;
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources.Icons;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers
{
    public class DataObjectIconResolver : IconResolver
    {
        private readonly IconResolver _objectTypeIconResolver;

        public override string FallbackResourceName => _objectTypeIconResolver.FallbackResourceName;

        public DataObjectIconResolver(IconResolver objectTypeIconResolver)
        {
            _objectTypeIconResolver = objectTypeIconResolver;
        }

        public override (string ResourceName, bool IsFallback) GetResourceIconDescription(CrossIcon icon)
        {
            return _objectTypeIconResolver.GetResourceIconDescription(CreateObjectTypeIcon(icon));
        }

        public override SpecialIconImageDelegate GetSpecialImageDelegate(CrossIcon icon)
        {
            var type = icon.GetParameterOrDefault(0);

            // Any other type, or a parameter 1 that does not parse, yields null, so no special
            // layer is added; the returned delegate captures the parsed guid.
            if (type == ObjectTypeNames.Address && GUID.TryParse(icon.GetParameterOrDefault(1), out var guid))
            {
                return (IImageProviders imageProviders, CrossImageBuilder imageBuilder) =>
                {
                    imageProviders.AddressImages.AddListImageToBuilder(imageBuilder, guid);
                };
            }

            return null;
        }

        public override (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(CrossIcon icon, int iconPixelSize)
        {
            return _objectTypeIconResolver.GetRemoteIconDescription(CreateObjectTypeIcon(icon), iconPixelSize);
        }

        public override Task<Stream> LoadRemoteIconAsync(IBackend backend, CrossIcon icon, int iconPixelSize)
        {
            return _objectTypeIconResolver.LoadRemoteIconAsync(backend, CreateObjectTypeIcon(icon), iconPixelSize);
        }

        private CrossIcon CreateObjectTypeIcon(CrossIcon dataObjectIcon)
        {
            var type = dataObjectIcon.GetParameterOrDefault(0);
            // Parameter 2 is read only when three or more parameters exist. With just type and
            // GUID the format stays null, and the object-type icon is created without one.
            var format = dataObjectIcon.ParameterCount >= 3 ? dataObjectIcon.GetParameterOrDefault(2) : null;
            return CrossIcon.CreateObjectTypeIcon(type, format);
        }
    }
}

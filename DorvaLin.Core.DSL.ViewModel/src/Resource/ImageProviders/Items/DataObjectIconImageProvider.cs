/*
 * Turns a data-object icon into an image by passing its generic record icon to the crafty icon
 * provider. For Address objects with a Gguid it adds a delegate that appends the address list
 * image, which also makes the crafty provider bypass its cache for that call.
 */
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public class DataObjectIconImageProvider : IIconImageProvider<CrossDataObjectIcon>
    {
        private readonly ICraftyIconImageProvider _craftyIconImageProvider;

        public DataObjectIconImageProvider(ICraftyIconImageProvider craftyIconImageProvider)
        {
            _craftyIconImageProvider = craftyIconImageProvider;
        }

        public ICrossImage GetImage(CrossDataObjectIcon icon, IconImageOptions options = IconImageOptions.Default)
        {
            var specialImageDelegate = GetSpecialImageDelegate(icon);
            return specialImageDelegate != null
                       ? _craftyIconImageProvider.GetImage(icon.GenericRecordIcon, specialImageDelegate, options)
                       : _craftyIconImageProvider.GetImage(icon.GenericRecordIcon, options);
        }

        private SpecialIconImageDelegate GetSpecialImageDelegate(CrossDataObjectIcon icon)
        {
            // Only this case gets a delegate; the lambda captures icon, so Gguid is read when the
            // builder runs it.
            if (icon.ObjectTypeName == LorleRix.DomainEntity.ObjectTypeNames.Address && icon.Gguid != null)
            {
                return (imageProviders, imageBuilder) => imageProviders.AddressImages.AddListImageToBuilder(imageBuilder, icon.Gguid);
            }
            return null;
        }
    }
}

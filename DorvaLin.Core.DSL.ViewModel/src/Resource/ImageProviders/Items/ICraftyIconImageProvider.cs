/*
 * Renders crafty icons as images, with an overload taking a delegate that adds special content
 * through the image builder.
 */
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public interface ICraftyIconImageProvider : IIconImageProvider<CrossCraftyIcon>
    {
        ICrossImage GetImage(CrossCraftyIcon icon, SpecialIconImageDelegate specialImageDelegate, IconImageOptions options = IconImageOptions.Default);
    }
}

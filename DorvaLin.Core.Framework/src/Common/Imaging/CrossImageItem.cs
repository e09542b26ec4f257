/*
 * Pairs one image source with its loader flags; only code in this assembly can create one.
 */
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Imaging.Source;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public class CrossImageItem 
    {
        internal ICrossImageSource Source { get; }
        internal CrossImageLoaderFlags LoaderFlags { get; }


        internal CrossImageItem(ICrossImageSource source, CrossImageLoaderFlags loaderFlags)
        {
            Source = source;
            LoaderFlags = loaderFlags;
        }
        
    }
}

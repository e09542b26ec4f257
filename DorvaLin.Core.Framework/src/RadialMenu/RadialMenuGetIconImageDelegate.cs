/*
 * Resolves an icon into an image for use in a radial menu.
 */
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.RadialMenu
{
    public delegate ICrossImage RadialMenuGetIconImageDelegate(CrossIcon icon);
}

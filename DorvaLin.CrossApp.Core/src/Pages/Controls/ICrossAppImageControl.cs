/*
 * Image control exposing a settable ICrossImage and a nullable CrossDimension for its maximum
 * height.
 */
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppImageControl : ICrossAppControl, ICrossControl
    {
        ICrossImage Image { get; set; }

        CrossDimension? MaxHeight { get; set; }
    }
}

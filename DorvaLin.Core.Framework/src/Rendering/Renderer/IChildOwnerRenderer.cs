/*
 * A renderer that owns child views. Measure returns a size for a size spec, and Layout places the
 * children within a rectangle.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface IChildOwnerRenderer
    {

        CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossViewCollection children, CrossSizeSpec sizeSpec);
        void Layout(CrossViewCollection children, CrossRect rect);

    }
}

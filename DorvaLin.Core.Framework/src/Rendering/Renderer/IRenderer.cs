/*
 * The core renderer contract: measure against a measuring canvas and a size spec, and draw onto a
 * canvas.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface IRenderer
    {

        CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec);
        void Draw(ICrossCanvas canvas);

    }
}

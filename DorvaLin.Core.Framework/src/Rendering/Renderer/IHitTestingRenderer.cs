/*
 * A renderer that reports the result of a hit test at a given point.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface IHitTestingRenderer
    {

        RendererHitTestResult HitTest(CrossPoint location);

    }
}

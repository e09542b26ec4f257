/*
 * Measure computes a CrossSize from a measuring canvas, a position and a content width; Draw
 * paints onto an ICrossCanvas.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public interface ISyncDetailsRenderableView
    {
        CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossPoint position, double contentWidth);

        void Draw(ICrossCanvas canvas);
    }
}

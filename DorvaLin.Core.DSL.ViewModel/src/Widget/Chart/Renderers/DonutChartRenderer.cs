/*
 * Draws a pie whose label sits halfway between the inner and outer radius; radii 40 and 100 put
 * labels at 70.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
    public class DonutChartRenderer : PieChartRenderer
    {
        protected override double CalculateLabelPositionOnRadius(double outerRadius, double innerRadius)
        {
            return innerRadius + (outerRadius - innerRadius) * 0.5;
        }
    }
}

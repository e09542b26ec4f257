/*
 * Moves pie labels to the ring's middle: radii 100 and 40 give 70.
 */
namespace DorvaLin.Core.Drawing.Chart
{
    public class DonutChartRenderer : PieChartRenderer
    {
        protected override double CalculateLabelPositionOnRadius(double outerRadius, double innerRadius)
        {
            return innerRadius + (outerRadius - innerRadius) * 0.5;
        }
    }
}

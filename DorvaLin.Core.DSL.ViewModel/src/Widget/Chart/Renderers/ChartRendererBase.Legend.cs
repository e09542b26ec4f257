using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
    /// <summary>
    /// The legend half of the chart renderer: one entry per item, a square in the item's colour and
    /// its label. A top or bottom legend wraps its entries into rows (as many as
    /// CalculateRequiredRowsForVerticalLegend counts, so the reserved height fits); a side legend
    /// lists one entry per row.
    /// </summary>
    public abstract partial class ChartRendererBase
    {
        private int CalculateRequiredRowsForVerticalLegend(ICrossMeasuringCanvas canvas, double width)
        {
            var rowWidth = 0d;
            var rows = 1;
            foreach (var item in ChartData.Items)
            {
                var entryWidth = CalculateLegendEntryWidth(canvas, item);
                // An entry that does not fit starts a new row; one wider than the row gets a row of
                // its own and is cut off by the text drawing.
                if (rowWidth > 0 && rowWidth + entryWidth > width)
                {
                    rowWidth = 0;
                    rows++;
                }
                rowWidth += entryWidth + _legendRowSpacing;
            }

            return rows;
        }

        private void DrawHorizontalLegend(ICrossCanvas canvas, CrossRect legendDrawAreaRect)
        {
            var rowHeight = MaximumLegendLabelRectangleSize.Height;
            var x = 0d;
            var y = legendDrawAreaRect.Top;
            foreach (var item in ChartData.Items)
            {
                // Wraps exactly as CalculateRequiredRowsForVerticalLegend counts.
                var entryWidth = CalculateLegendEntryWidth(canvas, item);
                if (x > 0 && x + entryWidth > legendDrawAreaRect.Width)
                {
                    x = 0;
                    y += rowHeight + _legendRowSpacing;
                }
                DrawLegendEntry(canvas, item, new CrossRect(legendDrawAreaRect.Left + x, y,
                    System.Math.Min(entryWidth, legendDrawAreaRect.Width), rowHeight));
                x += entryWidth + _legendRowSpacing;
            }
        }

        private void DrawVerticalLegend(ICrossCanvas canvas, CrossRect legendDrawAreaRect)
        {
            // One entry per row, as CalculateVerticalLegendHeight measures; rows below the area are
            // left out.
            var rowHeight = MaximumLegendLabelRectangleSize.Height;
            var y = legendDrawAreaRect.Top;
            foreach (var item in ChartData.Items)
            {
                if (y + rowHeight > legendDrawAreaRect.Bottom)
                {
                    break;
                }
                DrawLegendEntry(canvas, item, new CrossRect(legendDrawAreaRect.Left, y, legendDrawAreaRect.Width, rowHeight));
                y += rowHeight + _legendRowSpacing;
            }
        }

        private double CalculateLegendEntryWidth(ICrossMeasuringCanvas canvas, ChartDataItem item)
        {
            return _legendSymbolSize.Width + _legendSymbolIconSpacing + canvas.MeasureText(item.Label, LegendFont).Width;
        }

        private void DrawLegendEntry(ICrossCanvas canvas, ChartDataItem item, CrossRect entryRect)
        {
            var symbolRect = new CrossRect(entryRect.Left,
                entryRect.Top + (entryRect.Height - _legendSymbolSize.Height) * 0.5,
                _legendSymbolSize.Width, _legendSymbolSize.Height);
            canvas.DrawRectangle(symbolRect, CrossPen.Clear, CrossBrush.CreateSolid(item.FillColor));

            var textLeft = symbolRect.Right + _legendSymbolIconSpacing;
            var textRect = new CrossRect(textLeft, entryRect.Top, System.Math.Max(0, entryRect.Right - textLeft), entryRect.Height);
            canvas.DrawText(item.Label, textRect, LegendFont, Colors.ChartDarkTextColor,
                CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle, CrossTextOptions.Ellipsize);
        }
    }
}

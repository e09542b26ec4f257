/*
 * Draws a bar chart on a canvas. DrawChart checks the data, measures the widest y label and splits
 * the drawing area into a y label column, a plot area and an optional band of wrapped x labels. It
 * then draws bars, axes and y labels in that order. Bars and x labels share one spacing rule: a
 * padding of width times ItemPaddingRatio before each item and one after the last, so each label
 * sits under its bar. MaxItemValue and MaxItemValueSize are set at the start of DrawChart and read
 * by the layout and label helpers, so those helpers need DrawChart to have set them first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using NGraphics;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Drawing.Common;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Core.Drawing.Chart
{
    public class BarChartRenderer : ChartRendererBase
    {
        private const int SPLIT_NUMBER = 8;
        /// <summary>
        /// X labels are drawn only when no label wraps into more lines than this; otherwise the
        /// label band is left out and the bars keep the full height.
        /// </summary>
        private const int ALLOWED_X_AXIS_LABEL_ROWS = 2;

        /// <summary>
        /// Largest item value, set by DrawChart; the y tick positions and the top label are scaled
        /// against it.
        /// </summary>
        private double MaxItemValue { get; set; }

        /// <summary>
        /// Size of the measured maximum-value text; its width is the width of the y label column.
        /// </summary>
        private Size MaxItemValueSize { get; set; }

        public override void DrawChart(INGraphicsCanvas canvas)
        {
            // Stops without drawing when the canvas has no area or there are no items; the next
            // checks also stop on a negative total or when no value is above zero, since heights
            // and tick positions divide by the maximum.
            if (CanvasWidth <= 0 || CanvasHeight <= 0 || ChartData.Items == null || !ChartData.Items.Any())
                return;
            if (ChartData.Items.Sum(item => item.Value) < 0)
                return;
            if (ChartData.Items.Max(item => item.Value) <= 0)
                return;
            base.DrawChart(canvas);

            MaxItemValue = (double)ChartData.Items.Max(item => item.Value);
            // The measured text is the maximum followed by ".5", so 40 is measured as "40.5" and
            // the column is sized from that string.
            var maxItemValueText = MaxItemValue + ".5";
            var maxItemValueMeasuredSize = MeasureText(canvas, maxItemValueText, LegendFont);
            MaxItemValueSize = CreateRectangleForTextDrawing(0, 0, maxItemValueMeasuredSize.Width, maxItemValueMeasuredSize.Height).Size;

            // The plot width leaves room for the y label column plus AxisLabelPadding.
            var chartDrawAreaWidth = ChartDrawingAreaRect.Width - MaxItemValueSize.Width - AxisLabelPadding;

            var xAxisLabelWidth = CalculateXAxisLabelLength(chartDrawAreaWidth, ChartData.Items.Count);

            var chartDrawAreaHeight = ChartDrawingAreaRect.Height;
            // These first rects use the full height and stay in use when the labels need too many
            // rows.
            var yAxisLabelDrawAreaRect = CalculateYAxisLabelDrawAreaRect(chartDrawAreaHeight);
            var chartDrawAreaRect = CalculateChartDrawAreaRect(chartDrawAreaWidth, chartDrawAreaHeight);


            var wrappedLabels = WrapLabels(canvas, xAxisLabelWidth);
            // An empty label wraps to no lines and counts as zero rows.
            int maximumRequiredRows = wrappedLabels.Select(wrappedLabelLines => wrappedLabelLines.Count).Max();
            if (maximumRequiredRows <= ALLOWED_X_AXIS_LABEL_ROWS)
            {
                // Shrinks the plot by one label height plus WrappedLinePadding per row; two rows
                // of height 12 with padding 2 remove 28.
                chartDrawAreaHeight = ChartDrawingAreaRect.Height - (MaximumLegendLabelRectangleSize.Height*maximumRequiredRows + maximumRequiredRows*WrappedLinePadding);
                yAxisLabelDrawAreaRect = CalculateYAxisLabelDrawAreaRect(chartDrawAreaHeight);
                chartDrawAreaRect = CalculateChartDrawAreaRect(chartDrawAreaWidth, chartDrawAreaHeight);

                var xAxisLabelContainerDrawAreaRect = CalculateXAxisLabelsDrawAreaRect(chartDrawAreaWidth, maximumRequiredRows);

                // Each label cell is one bar wide and one row tall; DrawXAxisLabels steps it
                // across items and down lines.
                var xAxisLabelSize = new Size(xAxisLabelWidth, MaximumLegendLabelRectangleSize.Height + WrappedLinePadding);
                var xAxisLabelDrawAreaRect = new Rect(xAxisLabelContainerDrawAreaRect.TopLeft, xAxisLabelSize);
                DrawXAxisLabels(canvas, xAxisLabelContainerDrawAreaRect.Width, xAxisLabelDrawAreaRect, wrappedLabels);
            }

            // Bars are filled first so the axis lines and labels are painted over them.
            DrawChartItems(canvas, chartDrawAreaRect);
            DrawAxes(canvas, chartDrawAreaRect);
            DrawYAxisLables(canvas, yAxisLabelDrawAreaRect);
        }

        private Rect CalculateChartDrawAreaRect(double chartDrawAreaWidth, double chartDrawAreaHeight)
        {
            double chartDrawAreaX = ChartDrawingAreaRect.X + MaxItemValueSize.Width + AxisLabelPadding;
            double chartDrawAreaY = ChartDrawingAreaRect.Y;
            return new Rect(chartDrawAreaX, chartDrawAreaY, chartDrawAreaWidth, chartDrawAreaHeight);
        }

        private void DrawChartItems(INGraphicsCanvas canvas, Rect chartDrawAreaRect)
        {
            IReadOnlyList<ChartDataItem> items = ChartData.Items;
            int itemsCount = items.Count;
            var maxValue = (double)items.Max(item => item.Value);
            var paddingWidth = chartDrawAreaRect.Width*ItemPaddingRatio; // We add padding items for starting and ending of X axis
            // With width 200, ratio 0.05 and 4 items, the padding is 10 and each bar is (200 -
            // 5*10)/4 = 37.5 wide.
            var barWidth = (chartDrawAreaRect.Width - (itemsCount + 1)*paddingWidth)/itemsCount;

            for (var index = 0; index < items.Count; index++)
            {
                double value = (double)items[index].Value;
                // Height is value over the largest value, so the largest bar fills the plot
                // height; bars rise from the plot's bottom edge.
                double height = chartDrawAreaRect.Height*value/maxValue;

                // In the example above, bar index 1 starts at X + 20 + 37.5.
                double x = (chartDrawAreaRect.X) + ((index + 1)*paddingWidth) + (index*barWidth);
                double y = chartDrawAreaRect.Y + chartDrawAreaRect.Height - height;

                var barRect = new Rect(x, y, barWidth, height);
                canvas.FillRectangle(barRect, items[index].FillColor.ToNGraphicsColor());
            }
        }

        private static void DrawXAxis(INGraphicsCanvas canvas, Rect xAxisDrawAreaRect)
        {
            canvas.DrawLine(xAxisDrawAreaRect.BottomLeft, xAxisDrawAreaRect.BottomRight, Colors.Black);
        }

        private void DrawXAxisLabels(INGraphicsCanvas canvas, double availableWidth, Rect xAxisLabelContainerDrawAreaRect, List<List<string>> wrappedLables)
        {
            for (var index = 0; index < wrappedLables.Count; index++)
            {
                var wrappedLabels = wrappedLables[index];
                for (var line = 0; line < wrappedLabels.Count; line++)
                {
                    var paddingWidth = availableWidth*ItemPaddingRatio; // We add padding items for starting and ending of X axis
                    // Uses the same offsets as the bars, with the cell width in place of the bar
                    // width, so each label lines up with its bar.
                    double xAxisLabelX = (xAxisLabelContainerDrawAreaRect.X) + ((index + 1)*paddingWidth) + (index*xAxisLabelContainerDrawAreaRect.Width);
                    // Each line moves down one cell height, and every line sits WrappedLinePadding
                    // below the band top.
                    double xAxisLabelY = xAxisLabelContainerDrawAreaRect.Y +line*xAxisLabelContainerDrawAreaRect.Height+ WrappedLinePadding;

                    // The text rect is narrowed by TrimTolerance, the same reduction used when
                    // wrapping, and loses the padding from its height.
                    Rect xAxisLabelRect = CreateRectangleForTextDrawing(xAxisLabelX, xAxisLabelY, xAxisLabelContainerDrawAreaRect.Size.Width - TrimTolerance, xAxisLabelContainerDrawAreaRect.Size.Height -WrappedLinePadding);
                    canvas.DrawText(wrappedLabels[line], xAxisLabelRect, LegendFont, TextAlignment.Center, null, new SolidBrush(Colors.Black));
                }
            }
        }

        private Rect CalculateXAxisLabelsDrawAreaRect(double chartDrawAreaWidth, double maxRequiredRows)
        {
            // This height equals what DrawChart removed from the plot, so the band starts right
            // under the plot's bottom edge.
            double xAxisLabelDrawAreaHeight = MaximumLegendLabelRectangleSize.Height*maxRequiredRows + maxRequiredRows*WrappedLinePadding;
            double xAxisLabelDrawAreaX = ChartDrawingAreaRect.X + MaxItemValueSize.Width + AxisLabelPadding;
            double xAxisLabelDrawAreaY = ChartDrawingAreaRect.Y + ChartDrawingAreaRect.Height - MaximumLegendLabelRectangleSize.Height*maxRequiredRows - maxRequiredRows*WrappedLinePadding;
            return new Rect(xAxisLabelDrawAreaX, xAxisLabelDrawAreaY, chartDrawAreaWidth, xAxisLabelDrawAreaHeight);
        }

        private double CalculateXAxisLabelLength(double xAxisLabelDrawAreaRectWidth, int itemsCount)
        {
            var paddingWidth = xAxisLabelDrawAreaRectWidth*ItemPaddingRatio; // We add padding items for starting and ending of X axis
            // Same formula as the bar width in DrawChartItems, so given the same width, a label
            // cell is exactly one bar wide.
            return (xAxisLabelDrawAreaRectWidth - (((itemsCount + 1)*paddingWidth)))/itemsCount;
        }

        private static void DrawYAxis(INGraphicsCanvas canvas, Rect yAxisDrawAreaRect)
        {
            canvas.DrawLine(yAxisDrawAreaRect.TopLeft, yAxisDrawAreaRect.BottomLeft, Colors.Black);
        }

        private void DrawYAxisLables(INGraphicsCanvas canvas, Rect yAxisLabelDrawAreaRect)
        {
            var scale = CalculateScale(MaxItemValue);

            // Ticks go at every multiple of the scale strictly below the maximum, and the maximum
            // gets its own label after the loop; a maximum of 40 with scale 5 gives 0, 5, ..., 35
            // and then 40.
            for (int i = 0; (i*scale) < MaxItemValue; i++)
            {
                string label = (i*scale).ToString(CultureInfo.CurrentCulture);

                double X = yAxisLabelDrawAreaRect.BottomLeft.X;
                double height = MeasureText(canvas, label, LegendFont).Height;
                // The label is centred on its tick by subtracting half its measured height.
                double Y = yAxisLabelDrawAreaRect.BottomLeft.Y - (i*scale)*yAxisLabelDrawAreaRect.Height/MaxItemValue - height/2;

                Rect rect = CreateRectangleForTextDrawing(X, Y, yAxisLabelDrawAreaRect.Width, height);
                canvas.DrawText(label, rect, LegendFont, TextAlignment.Left, null, new SolidBrush(Colors.Black));
            }

            double x = yAxisLabelDrawAreaRect.BottomLeft.X;
            double dheight = MeasureText(canvas, MaxItemValue.ToString(CultureInfo.CurrentCulture), LegendFont).Height;
            // This reduces to the top edge of the column minus half the text height.
            double y = yAxisLabelDrawAreaRect.BottomLeft.Y - (MaxItemValue)*yAxisLabelDrawAreaRect.Height/MaxItemValue - dheight/2;

            Rect dest = CreateRectangleForTextDrawing(x, y, yAxisLabelDrawAreaRect.Width, dheight);
            canvas.DrawText(MaxItemValue.ToString(CultureInfo.CurrentCulture), dest, LegendFont, TextAlignment.Left, null, new SolidBrush(Colors.Black));
        }

        private Rect CalculateYAxisLabelDrawAreaRect(double chartDrawAreaHeight)
        {
            var width = MaxItemValueSize.Width;
            var yAxisLabelDrawAreaSize = new Size(width, chartDrawAreaHeight);
            return new Rect(ChartDrawingAreaRect.TopLeft, yAxisLabelDrawAreaSize);
        }

        private void DrawAxes(INGraphicsCanvas canvas, Rect axesLabelDrawAreaRect)
        {
            DrawYAxis(canvas, axesLabelDrawAreaRect);
            DrawXAxis(canvas, axesLabelDrawAreaRect);
        }

        /// <summary>
        /// Returns a tick step that splits the maximum into at most 8 steps, using a separate
        /// method for values below 8.
        /// </summary>
        private double CalculateScale(double maxItemValue, int digitOffset = 1)
        {
            if (maxItemValue < 8)
                return CalculateScaleForSmallNumber(maxItemValue, digitOffset);
            return CalculateScaleForBigNumber(maxItemValue, digitOffset);
        }

        private double CalculateScaleForSmallNumber(double maxItemValue, int digitOffset)
        {
            if (maxItemValue < 0.1)
            {
                // Values under 0.1 are multiplied by ten, with the offset raised, until they reach
                // 0.1; 0.05 becomes 0.5 with offset 2, which gives a step of 0.05.
                return CalculateScale(maxItemValue*10, ++digitOffset);
            }

            double tinyScale = Math.Pow(10, digitOffset - 1);
            double scale = 0.5/tinyScale;

            // Doubles the step until at most 8 steps remain; for a maximum of 7 the step goes from
            // 0.5 to 1.
            while (((maxItemValue/tinyScale)/scale) > 8)
            {
                scale *= 2;
            }
            return scale;
        }

        private double CalculateScaleForBigNumber(double maxItemValue, int digitOffset)
        {
            double scaleDividend = maxItemValue/8;

            // Counts the digits of one eighth of the maximum after rounding; for 100 that is 12.5,
            // which Math.Round takes to 12, so two digits.
            int digits = Math.Round(scaleDividend).ToString(CultureInfo.CurrentCulture).Length;

            var tinyScale = Math.Pow(10, Math.Max(1, digits) - digitOffset);
            // The step is that eighth rounded to its leading digit, 10 for a maximum of 100, then
            // doubled below while more than 8 steps remain, giving 20.
            double scale = Math.Round((scaleDividend/tinyScale))*tinyScale;

            while ((maxItemValue/scale) > 8)
            {
                scale *= 2;
            }

            return scale;
        }

        private List<List<string>> WrapLabels(INGraphicsCanvas canvas, double xAxisLabelWidth)
        {
            var wrappedLabels = new List<List<string>>();
            foreach (var label in ChartData.Items.Select(item => item.Label).ToList())
            {
                // Wraps against the cell width less TrimTolerance, the width the labels are later
                // drawn into.
                var wrappedLabel = RendererUtil.WrapText(canvas, label, xAxisLabelWidth - TrimTolerance, LegendFont);
                wrappedLabels.Add(wrappedLabel);
            }
            return wrappedLabels;
        }
    }
}

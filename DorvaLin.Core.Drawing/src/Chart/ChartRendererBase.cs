/*
 * Lays out and draws the legend shared by the chart renderers and works out the rectangle left for
 * the chart itself. A caller sets the canvas size, item padding ratio and chart data, then calls
 * DrawChart. DrawChart measures the legend labels, insets the canvas by a fixed padding and, when
 * the legend is shown, dispatches on its position. Top and bottom legends flow items into rows,
 * while left and right legends stack them in a column and wrap long labels. Each placement first
 * checks that the legend fits; otherwise the whole inset area stays in ChartDrawingAreaRect, which
 * subclasses read after calling the base DrawChart.
 */
using System.Collections.Generic;
using System.Linq;
using NGraphics;
using Color = NGraphics.Color;
using Colors = NGraphics.Colors;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Drawing.Common;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;

namespace DorvaLin.Core.Drawing.Chart
{
    public class ChartRendererBase
    {
        /// <summary>
        /// The canvas minus CanvasPadding on every side, computed once per DrawChart; all legend
        /// placement is measured against it, while ChartDrawingAreaRect may shrink from it.
        /// </summary>
        private Rect _drawingAreaRectangle;
        /// <summary>
        /// Gap between legend items, set to 5% of the inset area's height on each DrawChart, so a
        /// 400-pixel-high area gives 20. A third of it separates a symbol from its label.
        /// </summary>
        private double _legendPadding;

        /// <summary>
        /// Inset applied to all four sides of the canvas, converted to drawing pixels in the
        /// constructor.
        /// </summary>
        private double CanvasPadding { get; }

        /// <summary>
        /// Extra width added to every text rectangle by CreateRectangleForTextDrawing.
        /// </summary>
        protected double TrimTolerance { get; } = 8.0d;

        protected double AxisLabelPadding { get; } = 5.0d;

        /// <summary>
        /// Vertical gap after each wrapped line in the side legends; it is also counted per line
        /// when checking whether the labels fit.
        /// </summary>
        protected double WrappedLinePadding { get; } = 5.0d;

        /// <summary>
        /// Fraction of the chart area's height used as the gap between chart items; read by
        /// subclasses such as the funnel renderer.
        /// </summary>
        public double ItemPaddingRatio
        {
            protected get;
            set;
        }

        /// <summary>
        /// Must be set before DrawChart, because the inset area is derived from it.
        /// </summary>
        public double CanvasWidth
        {
            protected get;
            set;
        }

        /// <summary>
        /// Must be set before DrawChart, because the inset area and _legendPadding are derived from
        /// it.
        /// </summary>
        public double CanvasHeight
        {
            protected get;
            set;
        }

        /// <summary>
        /// Items and legend settings to draw; DrawChart reads them directly, so this must be set
        /// before then.
        /// </summary>
        public ChartData ChartData
        {
            protected get;
            set;
        }

        /// <summary>
        /// Holds the width of the longest label by character count and the height of a fixed sample
        /// string, both in the legend font. It is recomputed at the start of each DrawChart and
        /// serves as the uniform legend row height.
        /// </summary>
        protected Size MaximumLegendLabelRectangleSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Gap between the legend and the chart area; it is subtracted from the chart area together
        /// with the legend's size.
        /// </summary>
        private double PaddingBetweenChartAndLegend { get; }

        /// <summary>
        /// Fraction of the inset area's height that becomes _legendPadding.
        /// </summary>
        private double LegendPaddingRatio { get; } = 0.05;

        /// <summary>
        /// Size of each legend symbol, derived from the legend font's pixel size.
        /// </summary>
        private Size LegendSymbolSize { get; }

        /// <summary>
        /// Static, so all renderers share it, and each newly constructed renderer replaces it with
        /// a new instance.
        /// </summary>
        protected static RendererUtil RendererUtil { get; private set; }

        protected Font LegendFont { get; }

        /// <summary>
        /// Rectangle left for the chart after the legend takes its share. It equals the whole inset
        /// area when the legend is hidden, has no matching position or does not fit.
        /// </summary>
        protected Rect ChartDrawingAreaRect
        {
            get;
            private set;
        }

        protected ChartRendererBase()
        {
            // Fixed point sizes are converted to drawing pixels through the resolved calculator,
            // so padding, font and symbol scale with the device.
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator = IOC.Construct< IDeviceDependentSizeCalculator>();
            CanvasPadding = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.ChartCanvasHorizontalPadding);
            PaddingBetweenChartAndLegend = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.ChartPaddingBetweenDrawingAreaAndLegend);
            var legendFontDevicePixelSize = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.ChartLegendFontSize);
            LegendFont = new Font("", legendFontDevicePixelSize);
            LegendSymbolSize = new Size(legendFontDevicePixelSize);
            RendererUtil = new RendererUtil();
        }

        public virtual void DrawChart(INGraphicsCanvas canvas)
        {
            // Order matters here. The label size and inset area feed _legendPadding and every
            // legend routine below, and ChartDrawingAreaRect is reset to the full area before any
            // legend shrinks it.
            MaximumLegendLabelRectangleSize = CalculateMaximumLegendLabelRectangleSize(canvas);
            _drawingAreaRectangle = CreateDrawingAreaRectangle();
            _legendPadding = _drawingAreaRectangle.Height * LegendPaddingRatio;
            ChartDrawingAreaRect = _drawingAreaRectangle;
            // With no legend, the chart keeps the whole inset area.
            if (!ChartData.ShowLegend)
            {
                return;
            }
            switch (ChartData.LegendPosition)
            {
                case GroupedValuesChartLegendPosition.TOP:
                    DrawTopLegend(canvas);
                    break;
                case GroupedValuesChartLegendPosition.BOTTOM:
                    DrawBottomLegend(canvas);
                    break;
                case GroupedValuesChartLegendPosition.LEFT:
                    DrawLeftLegend(canvas);
                    break;
                case GroupedValuesChartLegendPosition.RIGHT:
                    DrawRightLegend(canvas);
                    break;
                // An unmatched position draws no legend and keeps the whole area for the chart.
                default:
                    break;
            }
        }

        private Size CalculateMaximumLegendLabelRectangleSize(INGraphicsCanvas canvas)
        {
            // The longest label is chosen by character count, not by measured width. On equal
            // length the later item wins, and with no items the empty seed is measured.
            var longestLabel = ChartData.Items.Select(item => item.Label).Aggregate("", (max, current) => max.Length > current.Length ? max : current);
            var maxWidth = MeasureText(canvas, longestLabel, LegendFont).Width;
            // A fixed sample string is measured for height, so every legend row gets the same
            // height whatever characters its label holds.
            var maxHeight = MeasureText(canvas, "Űy|", LegendFont).Height;
            return new Size(maxWidth, maxHeight);
        }

        private Rect CreateDrawingAreaRectangle()
        {
            // Example: a 300 by 200 canvas with padding 10 gives a rectangle at (10, 10) sized 280
            // by 180.
            var drawAreaHeight = CanvasHeight - (2.0 * CanvasPadding);
            var drawAreaWidth = CanvasWidth - (2.0 * CanvasPadding);
            return new Rect(CanvasPadding, CanvasPadding, drawAreaWidth, drawAreaHeight);
        }

        private void DrawTopLegend(INGraphicsCanvas canvas)
        {
            // A top legend may take at most a third of the inset height; a taller one is dropped
            // and the chart keeps the whole area.
            var verticalLegendDrawAreaHeight = CalculateVerticalDrawAreaHeight(canvas);
            var maxLegendDrawAreaHeight = _drawingAreaRectangle.Height / 3.0;
            if (verticalLegendDrawAreaHeight > maxLegendDrawAreaHeight)
            {
                ChartDrawingAreaRect = _drawingAreaRectangle;
                return;
            }
            var legendDrawingAreaRectangle = CreateTopLegendDrawingAreaRectangle(verticalLegendDrawAreaHeight);
            DrawHorizontalLegend(canvas, legendDrawingAreaRectangle);
            // The chart moves down and shrinks by the legend height plus the legend-to-chart gap.
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForTopLegend(legendDrawingAreaRectangle);
        }

        private Rect CalculateChartDrawingAreaRectangleForTopLegend(Rect legendDrawingAreaRectangle)
        {
            // Example: a legend 46 high with a gap of 10 moves the chart top down by 56 and
            // reduces its height by 56.
            var heightOfLegend = PaddingBetweenChartAndLegend + legendDrawingAreaRectangle.Height;
            return new Rect(_drawingAreaRectangle.Position.X, _drawingAreaRectangle.Position.Y + heightOfLegend, _drawingAreaRectangle.Width, _drawingAreaRectangle.Height - heightOfLegend);
        }

        private Rect CreateTopLegendDrawingAreaRectangle(double verticalLegendDrawAreaHeight)
        {
            // Anchored at the inset area's top-left corner and spanning its full width.
            return new Rect(CanvasPadding, CanvasPadding, _drawingAreaRectangle.Width, verticalLegendDrawAreaHeight);
        }

        private void DrawBottomLegend(INGraphicsCanvas canvas)
        {
            // Uses the same one-third height limit as the top legend.
            var verticalLegendDrawAreaHeight = CalculateVerticalDrawAreaHeight(canvas);
            var maxLegendDrawAreaHeight = _drawingAreaRectangle.Height / 3.0;
            if (verticalLegendDrawAreaHeight > maxLegendDrawAreaHeight)
            {
                ChartDrawingAreaRect = _drawingAreaRectangle;
                return;
            }
            var legendDrawingAreaRectangle = CreateBottomLegendDrawingAreaRectangle(verticalLegendDrawAreaHeight);
            DrawHorizontalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForBottomLegend(legendDrawingAreaRectangle);
        }

        private Rect CalculateChartDrawingAreaRectangleForBottomLegend(Rect legendDrawingAreaRectangle)
        {
            var heightOfLegend = PaddingBetweenChartAndLegend + legendDrawingAreaRectangle.Height;
            // The chart keeps its top edge and loses the legend height plus the gap at the bottom.
            return new Rect(_drawingAreaRectangle.Position.X, _drawingAreaRectangle.Position.Y, _drawingAreaRectangle.Width, _drawingAreaRectangle.Height - heightOfLegend);
        }

        private Rect CreateBottomLegendDrawingAreaRectangle(double verticalLegendDrawAreaHeight)
        {
            // The legend's bottom edge lines up with the inset area's bottom edge.
            return new Rect(
                CanvasPadding,
                CanvasPadding + _drawingAreaRectangle.Height - verticalLegendDrawAreaHeight,
                _drawingAreaRectangle.Width,
                verticalLegendDrawAreaHeight);
        }

        private double CalculateVerticalDrawAreaHeight(INGraphicsCanvas canvas)
        {
            // Rows are counted against the full inset width, then each row takes the uniform label
            // height with _legendPadding between rows. For example, 3 rows of height 12 with
            // padding 5 give 36 + 10 = 46.
            var requiredRows = CalculateRequiredRowsForVerticalLegend(canvas, _legendPadding, _drawingAreaRectangle.Width);
            return MaximumLegendLabelRectangleSize.Height * requiredRows + (requiredRows - 1) * _legendPadding;
        }

        private int CalculateRequiredRowsForVerticalLegend(INGraphicsCanvas canvas, double legendPadding, double legendDrawAreaRectWidth)
        {
            // Greedy flow: items are packed left to right, and a new row starts when the next item
            // would pass the width. With width 100, item size 40 and padding 10, the first two
            // items end at 90 and advance the offset to 100; the third would reach 140, so it
            // starts row 2.
            var currentLegendDrawAreaWidth = 0.0;
            var requiredRows = 1;
            foreach (var item in ChartData.Items)
            {
                var labelWidth = MeasureText(canvas, item.Label, LegendFont).Width;
                // Each item's size is the row height taken as a square symbol, plus a third of the
                // padding, plus the measured label width.
                var currentLegendSize = MaximumLegendLabelRectangleSize.Height + (legendPadding / 3.0) + labelWidth;
                if (currentLegendDrawAreaWidth + currentLegendSize > legendDrawAreaRectWidth)
                {
                    currentLegendDrawAreaWidth = 0.0;
                    ++requiredRows;
                }
                currentLegendDrawAreaWidth += currentLegendSize + legendPadding;
            }
            return requiredRows;
        }

        private void DrawHorizontalLegend(INGraphicsCanvas canvas, Rect legendDrawAreaRect)
        {
            // Flows items into rows as the row count does: X advances per item, and Y steps down
            // by one row height plus _legendPadding when an item would pass the width.
            var legendDrawAreaWidthReference = 0.0;
            var legendSymbolPosition = new Point(legendDrawAreaRect.TopLeft.X, legendDrawAreaRect.TopLeft.Y);
            foreach (var item in ChartData.Items)
            {
                var labelAsString = item.Label;
                var currentTextSize = MeasureText(canvas, labelAsString, LegendFont);
                // The height is forced to the uniform row height so all labels share one row
                // height.
                currentTextSize.Height = MaximumLegendLabelRectangleSize.Height;
                var paddingBetweenSymbolAndLabel = LegendSymbolSize.Height + _legendPadding / 3.0;
                var currentLegendRequiredWidth = paddingBetweenSymbolAndLabel + currentTextSize.Width;
                if (legendDrawAreaWidthReference + currentLegendRequiredWidth > legendDrawAreaRect.Width)
                {
                    legendDrawAreaWidthReference = 0.0;
                    legendSymbolPosition.Y += currentTextSize.Height + _legendPadding;
                }
                legendSymbolPosition.X = legendDrawAreaRect.TopLeft.X + legendDrawAreaWidthReference;
                var textPositionX = legendSymbolPosition.X + paddingBetweenSymbolAndLabel;
                var textPositionY = legendSymbolPosition.Y;
                // CreateRectangleForTextDrawing moves the rectangle one height below
                // textPositionY, and the symbol below is placed relative to that shifted Y.
                var currentLabelTextRectangle = CreateRectangleForTextDrawing(textPositionX, textPositionY, currentTextSize.Width, currentTextSize.Height);
                canvas.DrawText(labelAsString, currentLabelTextRectangle, LegendFont, TextAlignment.Center, null, new SolidBrush(Colors.Black));
                // The symbol sits back by the symbol-to-label offset and up by the font size from
                // the label rectangle; DrawLegendSymbol then adds the row height minus the font
                // size.
                var centeredLegendSymbolPositionPoint = new Point(currentLabelTextRectangle.Position.X - paddingBetweenSymbolAndLabel, currentLabelTextRectangle.Position.Y - LegendFont.Size);
                DrawLegendSymbol(canvas, centeredLegendSymbolPositionPoint, item.FillColor.ToNGraphicsColor());
                legendDrawAreaWidthReference += currentLegendRequiredWidth + _legendPadding;
            }
        }

        private void DrawLeftLegend(INGraphicsCanvas canvas)
        {
            // Side legends get the width of the widest item, capped at a third of the inset width;
            // labels wider than that are wrapped.
            var horizontalLegendDrawAreaWidth = CalculateHorizontalLegendDrawAreaWidth();
            var legendDrawingAreaRectangle = CreateLeftLegendDrawingAreaRectangle(horizontalLegendDrawAreaWidth);
            // If the stacked, wrapped labels are taller than the legend area, the legend is
            // dropped.
            if (!AreLabelsFittingInDrawArea(canvas, legendDrawingAreaRectangle))
            {
                ChartDrawingAreaRect = _drawingAreaRectangle;
                return;
            }
            DrawVerticalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForLeftLegend(legendDrawingAreaRectangle);
        }

        private Rect CalculateChartDrawingAreaRectangleForLeftLegend(Rect legendDrawingAreaRectangle)
        {
            // The chart moves right and narrows by the legend width plus the legend-to-chart gap.
            var widthOfLegend = PaddingBetweenChartAndLegend + legendDrawingAreaRectangle.Width;
            return new Rect(
                _drawingAreaRectangle.Position.X + widthOfLegend,
                _drawingAreaRectangle.Position.Y,
                _drawingAreaRectangle.Width - widthOfLegend,
                _drawingAreaRectangle.Height);
        }

        private Rect CreateLeftLegendDrawingAreaRectangle(double horizontalLegendDrawAreaWidth)
        {
            // The rectangle is offset by CanvasPadding from the inset area's own position and is
            // as tall as the inset area.
            return new Rect(
                _drawingAreaRectangle.Position.X + CanvasPadding,
                _drawingAreaRectangle.Position.Y + CanvasPadding,
                horizontalLegendDrawAreaWidth,
                _drawingAreaRectangle.Height);
        }

        private void DrawRightLegend(INGraphicsCanvas canvas)
        {
            var horizontalLegendDrawAreaWidth = CalculateHorizontalLegendDrawAreaWidth();
            var legendDrawingAreaRectangle = CreateRightLegendDrawingAreaRectangle(horizontalLegendDrawAreaWidth);
            if (!AreLabelsFittingInDrawArea(canvas, legendDrawingAreaRectangle))
            {
                ChartDrawingAreaRect = _drawingAreaRectangle;
                return;
            }
            DrawVerticalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForRightLegend(legendDrawingAreaRectangle);
        }

        private bool AreLabelsFittingInDrawArea(INGraphicsCanvas canvas, Rect legendDrawingAreaRectangle)
        {
            IReadOnlyList<ChartDataItem> items = ChartData.Items;
            // Running total of the legend's height. It starts with the gaps between items and
            // gains each label's wrapped lines, each one row height plus WrappedLinePadding.
            // Example: 3 one-line labels, padding 20 and row height 12 give 40 + 3 × 17 = 91.
            double paddingBetweenLabels = (items.Count - 1) * _legendPadding;
            // Labels wrap to the legend width less the symbol and a third of the padding.
            var availableWidthForLabels = legendDrawingAreaRectangle.Width - (LegendSymbolSize.Width + (_legendPadding / 3.0));
            foreach (ChartDataItem item in items)
            {
                var lines = RendererUtil.WrapText(canvas, item.Label, availableWidthForLabels, LegendFont);
                paddingBetweenLabels += lines.Count * (MaximumLegendLabelRectangleSize.Height + WrappedLinePadding);
                // Stops at the first item that pushes the total past the legend height.
                if (paddingBetweenLabels > legendDrawingAreaRectangle.Height)
                {
                    return false;
                }
            }
            return true;
        }

        private Rect CalculateChartDrawingAreaRectangleForRightLegend(Rect legendDrawingAreaRectangle)
        {
            var widthOfLegend = PaddingBetweenChartAndLegend + legendDrawingAreaRectangle.Width;
            // The chart keeps its left edge and narrows by the legend width plus the gap.
            return new Rect(_drawingAreaRectangle.Position.X, _drawingAreaRectangle.Position.Y, _drawingAreaRectangle.Width - widthOfLegend, _drawingAreaRectangle.Height);
        }

        private Rect CreateRightLegendDrawingAreaRectangle(double horizontalLegendDrawAreaWidth)
        {
            // The legend's right edge lines up with the inset area's right edge.
            return new Rect(
                CanvasPadding + _drawingAreaRectangle.Width - horizontalLegendDrawAreaWidth,
                CanvasPadding,
                horizontalLegendDrawAreaWidth,
                _drawingAreaRectangle.Height);
        }

        private double CalculateHorizontalLegendDrawAreaWidth()
        {
            // Example: row height 12, padding 20 and a longest label of 150 need 12 + 6.67 + 150 ≈
            // 168.7. A 600-wide inset area caps the width at 200, so 168.7 is used.
            var requiredWidthForMaximumSizedLegendItem = MaximumLegendLabelRectangleSize.Height + _legendPadding / 3.0 + MaximumLegendLabelRectangleSize.Width;
            if (requiredWidthForMaximumSizedLegendItem > _drawingAreaRectangle.Width / 3.0)
            {
                return _drawingAreaRectangle.Width / 3.0;
            }
            return requiredWidthForMaximumSizedLegendItem;
        }

        private void DrawVerticalLegend(INGraphicsCanvas canvas, Rect legendDrawAreaRect)
        {
            // Running Y offset from the legend top; each item advances it by its height plus
            // _legendPadding.
            var legendDrawAreaHeightReference = 0.0;
            foreach (var item in ChartData.Items)
            {
                var labelAsString = item.Label;
                var currentTextSize = MeasureText(canvas, labelAsString, LegendFont);
                var legendPositionX = LegendSymbolSize.Height + _legendPadding / 3.0;
                var currentLabelPositionX = legendDrawAreaRect.TopLeft.X + legendPositionX;
                var currentLabelPositionY = legendDrawAreaRect.TopLeft.Y + legendDrawAreaHeightReference;
                var textRectangle = CreateRectangleForTextDrawing(currentLabelPositionX, currentLabelPositionY, currentTextSize.Width, currentTextSize.Height);
                // Width left for text after the symbol, using the label's measured height as the
                // symbol width.
                var maximumTextWidth = legendDrawAreaRect.Width - (currentTextSize.Height + _legendPadding / 3.0);
                // Labels wider than the space are wrapped and drawn line by line, and each line
                // advances the offset by its height plus WrappedLinePadding.
                if (currentTextSize.Width > maximumTextWidth)
                {
                    var lines = RendererUtil.WrapText(canvas, labelAsString, maximumTextWidth, LegendFont);
                    Rect textRectangleForWrappedLine = new Rect();
                    var currentLines = 0.0;
                    foreach (var line in lines)
                    {
                        currentLabelPositionY = legendDrawAreaRect.TopLeft.Y + legendDrawAreaHeightReference;
                        var textHeight = MeasureText(canvas, line, LegendFont).Height;
                        textRectangleForWrappedLine = CreateRectangleForTextDrawing(currentLabelPositionX, currentLabelPositionY, maximumTextWidth, textHeight);
                        canvas.DrawText(line, textRectangleForWrappedLine, LegendFont, TextAlignment.Left, null, new SolidBrush(Colors.Black));
                        legendDrawAreaHeightReference += textHeight + WrappedLinePadding;
                        currentLines += textHeight + WrappedLinePadding;
                    }
                    // The symbol is placed from the last line's rectangle, raised by half of the
                    // font size plus the wrapped block's total height.
                    var centeredLegendSymbolPositionPoint = new Point(textRectangleForWrappedLine.X - legendPositionX, textRectangleForWrappedLine.Y - (LegendFont.Size + currentLines) / 2.0);
                    DrawLegendSymbol(canvas, centeredLegendSymbolPositionPoint, item.FillColor.ToNGraphicsColor());
                    // Replaces the last line's WrappedLinePadding with _legendPadding, so the gap
                    // to the next item equals the unwrapped case.
                    legendDrawAreaHeightReference += _legendPadding - WrappedLinePadding;
                }
                else
                {
                    var centeredLegendSymbolPositionPoint2 = new Point(textRectangle.X - legendPositionX, textRectangle.Y - LegendFont.Size);
                    DrawLegendSymbol(canvas, centeredLegendSymbolPositionPoint2, item.FillColor.ToNGraphicsColor());
                    canvas.DrawText(labelAsString, textRectangle, LegendFont, TextAlignment.Left, null, new SolidBrush(Colors.Black));
                    legendDrawAreaHeightReference += currentTextSize.Height + _legendPadding;
                }
            }
        }

        private void DrawLegendSymbol(INGraphicsCanvas canvas, Point legendSymbolPosition, Color color)
        {
            // Callers pass a point already raised by the font size; this adds back the uniform row
            // height minus the font size.
            legendSymbolPosition.Y += MaximumLegendLabelRectangleSize.Height - LegendFont.Size;
            canvas.FillEllipse(legendSymbolPosition, LegendSymbolSize, color);
        }

        protected Rect CreateRectangleForTextDrawing(double textXPosition, double textYPosition, double width, double height)
        {
            // The returned rectangle starts one height below the given Y and is TrimTolerance
            // wider. With TrimTolerance 8, text at Y 50 with height 12 and width 80 gives a
            // rectangle at Y 62 that is 88 wide and 12 high.
            var textYLevel = textYPosition + height;
            var textWidth = width + TrimTolerance;
            return new Rect(textXPosition, textYLevel, textWidth, height);
        }

        protected Size MeasureText(INGraphicsCanvas canvas, string text, Font font)
        {
            TextMetrics textMetrics = canvas.MeasureText(text, font);
            double width = textMetrics.Size.Width;
            double height = textMetrics.Size.Height;
            // A negative measured height falls back to the font size.
            if (height < 0.0)
            {
                height = font.Size;
            }
            return new Size(width, height);
        }
    }
}

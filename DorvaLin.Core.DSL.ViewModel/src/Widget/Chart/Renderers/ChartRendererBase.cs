/*
 * Lays out a chart on a canvas and keeps hit-test outlines for what was drawn. MeasureChart works
 * out the height the chart needs from a size spec, the legend position and the label sizes.
 * DrawChart splits the padded canvas into a legend band and the area left for the chart, and
 * publishes that area in ChartDrawingAreaRect. Derived renderers call ClearDrawnItems first, then
 * base DrawChart, then draw their shapes inside ChartDrawingAreaRect and register each outline
 * with AddDrawnItem. FindItem later tests points against those outlines. ChartData must be set
 * before either MeasureChart or DrawChart runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
    public abstract partial class ChartRendererBase
    {
        /// <summary>
        /// Area left for the chart's own shapes. Each DrawChart first sets it to the padded canvas,
        /// then the legend routine for the chosen position narrows it.
        /// </summary>
        protected CrossRect ChartDrawingAreaRect { get; private set; }
        
        /// <summary>
        /// Width of the longest item label and a label line height in ValueFont. Both are set at
        /// the start of every DrawChart.
        /// </summary>
        protected CrossSize MaximumValueLabelRectangleSize { get; private set; }
        
        /// <summary>
        /// Same measurement as above, in LegendFont. The legend routines read it, so it must be set
        /// before they run.
        /// </summary>
        protected CrossSize MaximumLegendLabelRectangleSize { get; private set; }

        public ChartData ChartData { get; set; }
        
        protected readonly CrossFont ValueFont =
			CrossFont.Create(Dimensions.ChartValueFontSize, CrossFontStyle.Regular);

        protected readonly CrossFont LegendFont =
			CrossFont.Create(Dimensions.ChartLegendFontSize, CrossFontStyle.Regular);

        /// <summary>
        /// Padded canvas rectangle for the current draw. Legend routines read it unchanged, while
        /// ChartDrawingAreaRect is narrowed.
        /// </summary>
        private CrossRect _drawingAreaRectangle;

        private readonly double _canvasVerticalPadding = Dimensions.ChartCanvasVerticalPadding;
        private readonly double _canvasHorizontalPadding = Dimensions.ChartCanvasHorizontalPadding;
        
        private readonly double _paddingBetweenChartAndLegend =
			Dimensions.ChartPaddingBetweenDrawingAreaAndLegend;
        
        private readonly double _defaultChartHeight = Dimensions.ChartDefaultDrawingHeight;
        
        private readonly double _legendRowSpacing = Dimensions.ChartLegendRowVerticalSpacing;
        
        private readonly double _legendSymbolIconSpacing =
			Dimensions.ChartLegendSymbolTextHorizontalSpacing;
        
        private readonly CrossSize _legendSymbolSize =
			new CrossSize(Dimensions.ChartLegendFontSize);

        /// <summary>
        /// Item and outline pairs in draw order. FindItem returns the first pair whose outline
        /// contains the point.
        /// </summary>
        private readonly List<(ChartDataItem, IReadOnlyList<CrossPoint>)> _drawnItems =
            new List<(ChartDataItem, IReadOnlyList<CrossPoint>)>();

        /// <summary>
        /// Width always comes from the spec unchanged. Height comes from the spec when the spec
        /// gives one. Otherwise the height is the default chart height plus top and bottom padding,
        /// plus whatever the legend needs. The legend rows are counted against the width minus the
        /// horizontal padding, which is the width DrawChart will give them.
        /// </summary>
        public CrossSize MeasureChart(ICrossMeasuringCanvas canvas, CrossSizeSpec crossSizeSpec)
        {
            var height = crossSizeSpec.HeightSpec.Unspecified
                ? _defaultChartHeight + 2 * _canvasVerticalPadding
                : crossSizeSpec.HeightSpec.Dimension;
            var width = crossSizeSpec.WidthSpec.Dimension - 2 * _canvasHorizontalPadding;
            
            if (ChartData.ShowLegend)
            {
                var maximumLegendLabelRectangleSize = CalculateMaximumLabelRectangleSize(canvas, LegendFont);
                switch (ChartData.LegendPosition)
                {
                    case GroupedValuesChartLegendPosition.TOP:
                    case GroupedValuesChartLegendPosition.BOTTOM:
                        // A top or bottom legend adds its band height above or below the default
                        // chart height. For example, 2 rows of 14-high text with 4 spacing add 32.
                        var verticalDrawAreaHeight = CalculateVerticalDrawAreaHeight(canvas, width,
                            maximumLegendLabelRectangleSize.Height);
                        height = crossSizeSpec.HeightSpec.Unspecified
                            ? verticalDrawAreaHeight + _defaultChartHeight + 2 * _canvasVerticalPadding
                            : crossSizeSpec.HeightSpec.Dimension;
                        break;
                    case GroupedValuesChartLegendPosition.LEFT:
                    case GroupedValuesChartLegendPosition.RIGHT:
                        // A side legend stacks one row per item beside the chart. Its height only
                        // counts when it is taller than the default chart height.
                        var verticalLegendHeight = CalculateVerticalLegendHeight(maximumLegendLabelRectangleSize.Height);
                        height = crossSizeSpec.HeightSpec.Unspecified
                            ? Math.Max(_defaultChartHeight, verticalLegendHeight) + 2 * _canvasVerticalPadding
                            : crossSizeSpec.HeightSpec.Dimension;
                        break;
                }
            }

            return new CrossSize(crossSizeSpec.WidthSpec.Dimension, height);
        }

        /// <summary>
        /// Order matters here. The label sizes and the padded area must exist before the legend
        /// routine reads them. The legend routine then overwrites ChartDrawingAreaRect. Any other
        /// legend position leaves the full padded area for the chart.
        /// </summary>
        public virtual void DrawChart(ICrossCanvas canvas)
        {
            MaximumValueLabelRectangleSize = CalculateMaximumLabelRectangleSize(canvas, ValueFont);
            MaximumLegendLabelRectangleSize = CalculateMaximumLabelRectangleSize(canvas, LegendFont);

            _drawingAreaRectangle = CreateDrawingAreaRectangle(canvas.Size);
            ChartDrawingAreaRect = _drawingAreaRectangle;

            if (ChartData.ShowLegend)
            {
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
                }
            }
        }

        /// <summary>
        /// Picks the label with the most characters, not the widest one once rendered. On equal
        /// length the later label wins. With no items, the empty seed string is measured. Height
        /// comes from a fixed sample string, so it does not depend on the labels.
        /// </summary>
        private CrossSize CalculateMaximumLabelRectangleSize(ICrossMeasuringCanvas canvas, CrossFont font)
        {
            var maxLabel = ChartData.Items
                .Select(item => item.Label)
                .Aggregate(string.Empty, (max, current) => max.Length > current.Length ? max : current);

            var maxWidth = canvas.MeasureText(maxLabel, font).Width;
            var height = canvas.MeasureText("0,Űy", font).Height;

            return new CrossSize(maxWidth, height);
        }

        /// <summary>
        /// Insets the canvas by the padding on every side. For example, a 300×200 canvas with
        /// horizontal padding 10 and vertical padding 8 gives (10, 8, 280, 184).
        /// </summary>
        private CrossRect CreateDrawingAreaRectangle(CrossSize crossSize)
        {
            var height = crossSize.Height - 2 * _canvasVerticalPadding;
            var width = crossSize.Width - 2 * _canvasHorizontalPadding;
            return new CrossRect(_canvasHorizontalPadding, _canvasVerticalPadding, width, height);
        }

        /// <summary>
        /// Puts the legend band at the top of the padded area and moves the chart area below it.
        /// </summary>
        private void DrawTopLegend(ICrossCanvas canvas)
        {
            var verticalLegendDrawAreaHeight =
                CalculateVerticalDrawAreaHeight(canvas, _drawingAreaRectangle.Width, MaximumLegendLabelRectangleSize.Height);
            var legendDrawingAreaRectangle =
                CreateTopLegendDrawingAreaRectangle(verticalLegendDrawAreaHeight);
            DrawHorizontalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForTopLegend(legendDrawingAreaRectangle);
        }

        /// <summary>
        /// Shifts the chart down by the band height plus the chart–legend gap and shortens it by
        /// the same amount. For example, band 40 and gap 10 give Top+50 and Height−50.
        /// </summary>
        private CrossRect CalculateChartDrawingAreaRectangleForTopLegend(CrossRect legendDrawingAreaRectangle)
        {
            var convertedYPosition = _paddingBetweenChartAndLegend + legendDrawingAreaRectangle.Height;
            return new CrossRect(_drawingAreaRectangle.Left,
                _drawingAreaRectangle.Top + convertedYPosition, _drawingAreaRectangle.Width,
                _drawingAreaRectangle.Height - convertedYPosition);
        }

        private CrossRect CreateTopLegendDrawingAreaRectangle(double verticalLegendDrawAreaHeight)
        {
            return new CrossRect(_canvasHorizontalPadding, _canvasVerticalPadding, _drawingAreaRectangle.Width,
                verticalLegendDrawAreaHeight);
        }

        /// <summary>
        /// Puts the legend band at the bottom of the padded area. The chart keeps its top and loses
        /// the band height plus the gap.
        /// </summary>
        private void DrawBottomLegend(ICrossCanvas canvas)
        {
            var verticalLegendDrawAreaHeight =
                CalculateVerticalDrawAreaHeight(canvas, _drawingAreaRectangle.Width, MaximumLegendLabelRectangleSize.Height);
            var legendDrawingAreaRectangle =
                CreateBottomLegendDrawingAreaRectangle(verticalLegendDrawAreaHeight);
            DrawHorizontalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForBottomLegend(legendDrawingAreaRectangle);
        }

        private CrossRect CalculateChartDrawingAreaRectangleForBottomLegend(CrossRect legendDrawingAreaRectangle)
        {
            var legendHeight = _paddingBetweenChartAndLegend + legendDrawingAreaRectangle.Height;
            return new CrossRect(_drawingAreaRectangle.Left, _drawingAreaRectangle.Top, _drawingAreaRectangle.Width,
                _drawingAreaRectangle.Height - legendHeight);
        }

        /// <summary>
        /// The band's top is chosen so that its bottom edge meets the bottom of the padded area.
        /// </summary>
        private CrossRect CreateBottomLegendDrawingAreaRectangle(double verticalLegendDrawAreaHeight)
        {
            return new CrossRect(_canvasHorizontalPadding,
                _canvasVerticalPadding + _drawingAreaRectangle.Height - verticalLegendDrawAreaHeight,
                _drawingAreaRectangle.Width,
                verticalLegendDrawAreaHeight);
        }

        /// <summary>
        /// Rows times text height, plus spacing between rows only (one fewer than rows). For
        /// example, 3 rows of 12 with spacing 4 give 36 + 8 = 44.
        /// </summary>
        private double CalculateVerticalDrawAreaHeight(ICrossMeasuringCanvas canvas, double width, double textHeight)
        {
            var numberOfRowsForLegend = CalculateRequiredRowsForVerticalLegend(canvas, width);

            return textHeight * numberOfRowsForLegend + (numberOfRowsForLegend - 1) * _legendRowSpacing;
        }

        /// <summary>
        /// Puts a legend column on the left across the full padded height. The chart moves right
        /// past it.
        /// </summary>
        private void DrawLeftLegend(ICrossCanvas canvas)
        {
            var legendDrawAreaWidth = CalculateHorizontalLegendDrawAreaWidth(MaximumLegendLabelRectangleSize.Width, _drawingAreaRectangle.Width);
            var legendDrawingAreaRectangle =
                CreateLeftLegendDrawingAreaRectangle(legendDrawAreaWidth);
            DrawVerticalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForLeftLegend(legendDrawingAreaRectangle);
        }

        /// <summary>
        /// Shifts the chart right by the column width plus the gap and narrows it by the same
        /// amount.
        /// </summary>
        private CrossRect CalculateChartDrawingAreaRectangleForLeftLegend(CrossRect legendDrawingAreaRectangle)
        {
            var legendWidth = _paddingBetweenChartAndLegend + legendDrawingAreaRectangle.Width;
            return new CrossRect(_drawingAreaRectangle.Left + legendWidth, _drawingAreaRectangle.Top,
                _drawingAreaRectangle.Width - legendWidth, _drawingAreaRectangle.Height);
        }

        private CrossRect CreateLeftLegendDrawingAreaRectangle(double horizontalLegendDrawAreaWidth)
        {
            return new CrossRect(_drawingAreaRectangle.Left + _canvasHorizontalPadding, _drawingAreaRectangle.Top,
                horizontalLegendDrawAreaWidth, _drawingAreaRectangle.Height);
        }

        private void DrawRightLegend(ICrossCanvas canvas)
        {
            var legendDrawAreaWidth = CalculateHorizontalLegendDrawAreaWidth(MaximumLegendLabelRectangleSize.Width, _drawingAreaRectangle.Width);
            var legendDrawingAreaRectangle =
                CreateRightLegendDrawingAreaRectangle(legendDrawAreaWidth);
            DrawVerticalLegend(canvas, legendDrawingAreaRectangle);
            ChartDrawingAreaRect = CalculateChartDrawingAreaRectangleForRightLegend(legendDrawingAreaRectangle);
        }

        /// <summary>
        /// One row per item. For example, 5 items of height 14 with spacing 4 give 70 + 16 = 86.
        /// </summary>
        private double CalculateVerticalLegendHeight(double labelHeight)
        {
            var dataItems = ChartData.Items;
            return dataItems.Count * labelHeight + (dataItems.Count - 1) * _legendRowSpacing;
        }

        /// <summary>
        /// The chart keeps its left edge and narrows by the column width plus the gap.
        /// </summary>
        private CrossRect CalculateChartDrawingAreaRectangleForRightLegend(CrossRect legendDrawingAreaRectangle)
        {
            var legendWidth = _paddingBetweenChartAndLegend + legendDrawingAreaRectangle.Width;
            return new CrossRect(_drawingAreaRectangle.Left, _drawingAreaRectangle.Top,
                _drawingAreaRectangle.Width - legendWidth, _drawingAreaRectangle.Height);
        }

        /// <summary>
        /// X is chosen so that the column's right edge meets the right edge of the padded area.
        /// </summary>
        private CrossRect CreateRightLegendDrawingAreaRectangle(double horizontalLegendDrawAreaWidth)
        {
            return new CrossRect(
                _canvasHorizontalPadding + _drawingAreaRectangle.Width - horizontalLegendDrawAreaWidth,
                _drawingAreaRectangle.Top, horizontalLegendDrawAreaWidth, _drawingAreaRectangle.Height);
        }

        /// <summary>
        /// Label width plus row spacing, capped at a third of the available width. For example,
        /// width 300 and label 120 with spacing 4 give 124, capped to 100.
        /// </summary>
        private double CalculateHorizontalLegendDrawAreaWidth(double labelWidth, double width)
        {            
            var fittedLabelWidth = _legendRowSpacing + labelWidth;
            
            return fittedLabelWidth > width / 3 ? width / 3 : fittedLabelWidth;
        }

        protected CrossRect CreateRectangleForTextDrawing(double textXPosition, double textYPosition, double width,
            double height)
        {
            return new CrossRect(textXPosition, textYPosition, width, height);
        }

        /// <summary>
        /// The polygon is held as given and used later by FindItem. Items are tested in the order
        /// they were added.
        /// </summary>
        protected void AddDrawnItem(ChartDataItem item, IReadOnlyList<CrossPoint> polygon)
        {
            _drawnItems.Add((item, polygon));
        }

        protected void ClearDrawnItems()
        {
            _drawnItems.Clear();
        }

        /// <summary>
        /// Finds the chart item underlying the point on the canvas.
        /// </summary>
        /// <remarks>Returns null if there are no chart items at point.</remarks>
        public ChartDataItem FindItem(CrossPoint point)
        {
            // When outlines overlap, the item registered earlier wins.
            foreach (var (item, polygon) in _drawnItems)
            {
                if (IsPointInsidePolygon(point, polygon))
                {
                    return item;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Even-odd ray test. Each edge, with the last one closing back to the first through the
        /// modulo, that crosses the point's horizontal line toggles the result when the crossing
        /// lies left of the point. An odd count means inside. An empty polygon gives false.
        /// </summary>
        private bool IsPointInsidePolygon(CrossPoint pointToCheck, IReadOnlyList<CrossPoint> polygon)
        {
            var isInside = false;

            for (var i = 0; i < polygon.Count; i++)
            {
                var pointA = polygon[i];
                var pointB = polygon[(i + 1) % polygon.Count];

                // The half-open test (<= on one end, > on the other) counts a vertex lying on the
                // line only once. It also keeps horizontal edges out, so the division below never
                // divides by zero.
                if ((pointA.Y <= pointToCheck.Y && pointB.Y > pointToCheck.Y)
                    || (pointB.Y <= pointToCheck.Y && pointA.Y > pointToCheck.Y))
                {
                    // X where the edge crosses the point's row. For the square
                    // (0,0),(10,0),(10,10),(0,10) and the point (5,5), only the left edge crosses
                    // left of it, at x=0. That gives one toggle, so the point is inside.
                    if (pointA.X + (pointB.X - pointA.X) * (pointToCheck.Y - pointA.Y) / (pointB.Y - pointA.Y) < pointToCheck.X)
                    {
                        isInside = !isInside;
                    }
                }
            }

            return isInside;
        }
    }
}

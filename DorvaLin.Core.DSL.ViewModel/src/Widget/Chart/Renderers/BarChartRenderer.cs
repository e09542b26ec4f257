/*
 * Lays out and paints a vertical bar chart inside the base class's ChartDrawingAreaRect: a column
 * of y-axis value labels on the left, the bars to its right and a row of x-axis item labels
 * beneath. Item sizes and area rectangles are all derived from the same fields (_chartPadding,
 * _itemPadding, _itemWidth, _maxItemValueWidth, _dataLabelHeight), so bars and labels line up only
 * while those fields keep the same values across the calls that read them. Bar heights and y-axis
 * label positions are both proportional to a maximum value, and CalculateScale picks a round step
 * so that at most eight y-axis labels fall below that maximum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart.Renderers
{
	public class BarChartRenderer : ChartRendererBase
	{
		private const int SPLIT_NUMBER = 8;

		private const double X_AXIS_LABEL_SPACING = 2;
		private const double Y_AXIS_LABEL_MAX_WIDTH = 90;
		private const double Y_AXIS_LABEL_SPACING = 5;

		private double _chartPadding;
		private double _itemPadding;
		private double _itemWidth;

		private double? _dataLabelHeight;
		private double _maxItemValue;
		private double _maxItemValueWidth;

		/// <summary>
		/// Splits the width into itemsCount equal slots, takes a quarter of a slot as the gap
		/// between bars and three quarters of that gap as the margin at each end, and gives the
		/// rest to the bars. With width 400 and 4 items: slot 100, gap 25, margin 18.75, bar width
		/// (400 - 37.5 - 75) / 4 = 71.875, which adds back up to exactly 400.
		/// </summary>
		private void CalculateItemSizes(double chartDrawAreaWidth, int itemsCount)
		{
			// With no items the previous sizes are kept, which also avoids dividing by zero.
			if (itemsCount == 0)
			{
				return;
			}

			double totalItemWidthAndPadding = chartDrawAreaWidth / itemsCount;
			_itemPadding = Math.Max(0, totalItemWidthAndPadding / 4);
			_chartPadding = Math.Max(0, _itemPadding * 0.75);

			double totalItemPadding = (itemsCount - 1) * _itemPadding;
			double itemWidthSum = chartDrawAreaWidth - (2 * _chartPadding) - totalItemPadding;
			_itemWidth = itemWidthSum / itemsCount;
		}

		/// <summary>
		/// The left edge skips the y-axis label column plus its spacing, and the top moves down by
		/// the data-label height (zero when unset) to leave room for value labels above the tallest
		/// bar.
		/// </summary>
		private CrossRect CalculateChartDrawAreaRect(double chartDrawAreaWidth, double chartDrawAreaHeight)
		{
			double left = ChartDrawingAreaRect.Left + _maxItemValueWidth + Y_AXIS_LABEL_SPACING;
			double top = ChartDrawingAreaRect.Top + _dataLabelHeight.GetValueOrDefault();
			return new CrossRect(left, top, chartDrawAreaWidth, chartDrawAreaHeight);
		}

		private void DrawChartItems(ICrossCanvas canvas, CrossRect chartDrawAreaRect)
		{
			IReadOnlyList<ChartDataItem> items = ChartData.Items;

			if (items.Count == 0)
			{
				return;
			}

			// Heights are relative to the largest item, so that item always fills the full height.
			// A maximum of zero gives every bar zero height.
			double maxItemValue = (double)items.Max(item => item.Value);

			for (int i = 0; i < items.Count; i++)
			{
				// Bars grow up from the area's bottom: with area height 200, maximum 50 and value
				// 20 the bar is 80 high and starts 120 below the top.
				double height = maxItemValue == 0 ? 0 : chartDrawAreaRect.Height * (double)items[i].Value / maxItemValue;
				double left = chartDrawAreaRect.Left + _chartPadding + i * _itemPadding + i * _itemWidth;
				double top = chartDrawAreaRect.Top + chartDrawAreaRect.Height - height;

				CrossRect itemRect = new CrossRect(left, top, _itemWidth, height);

				canvas.DrawRectangle(
					itemRect,
					CrossPen.Clear,
					CrossBrush.CreateSolid(items[i].FillColor),
					0);

				// Records the bar's corners, clockwise from top left, as a drawn region of this
				// item.
				AddDrawnItem(items[i], new[] { itemRect.TopLeft, itemRect.TopRight, itemRect.BottomRight, itemRect.BottomLeft });

				// The value label occupies a band directly above the bar, as wide as the bar, and
				// that band is recorded as a second region of the same item.
				if (ChartData.ShowDataLabel && _dataLabelHeight.HasValue)
				{
					CrossRect valueRect = new CrossRect(itemRect.Left, itemRect.Top - _dataLabelHeight.Value, itemRect.Width, _dataLabelHeight.Value);
					canvas.DrawText(items[i].FormattedValue, valueRect, ValueFont, Colors.ChartDarkTextColor, CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Top, CrossTextOptions.WordWrap);
					AddDrawnItem(items[i], new[] { valueRect.TopLeft, valueRect.TopRight, valueRect.BottomRight, valueRect.BottomLeft });
				}
			}
		}

		private static void DrawXAxis(ICrossCanvas canvas, CrossRect xAxisDrawAreaRect)
		{
			canvas.DrawLine(xAxisDrawAreaRect.BottomLeft, xAxisDrawAreaRect.BottomRight, CrossPen.Create(Colors.ChartLineColor, 1.0));
		}

		private void DrawXAxisLabels(ICrossCanvas canvas, CrossRect xAxisLabelContainerDrawAreaRect)
		{
			for (int i = 0; i < ChartData.Items.Count; i++)
			{
				// The slot width is the bar width, so each label sits under its bar.
				double left = xAxisLabelContainerDrawAreaRect.Left + _chartPadding + i * _itemPadding + i * _itemWidth;
				double top = xAxisLabelContainerDrawAreaRect.Top + X_AXIS_LABEL_SPACING;
				CrossRect labelRect = CreateRectangleForTextDrawing(left, top, _itemWidth, xAxisLabelContainerDrawAreaRect.Size.Height - X_AXIS_LABEL_SPACING);
				canvas.DrawText(ChartData.Items[i].Label, labelRect, ValueFont, Colors.ChartDarkTextColor, CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Middle, CrossTextOptions.WordWrap);
			}
		}

		/// <summary>
		/// Anchored to the bottom of the drawing area, one label height plus spacing tall, and
		/// starting at the same left edge as the bars so each label sits under its bar.
		/// </summary>
		private CrossRect CalculateXAxisLabelsDrawAreaRect(double chartDrawAreaWidth)
		{
			double height = MaximumValueLabelRectangleSize.Height + X_AXIS_LABEL_SPACING;
			double left = ChartDrawingAreaRect.Left + _maxItemValueWidth + Y_AXIS_LABEL_SPACING;
			double top = ChartDrawingAreaRect.Top + ChartDrawingAreaRect.Height - MaximumValueLabelRectangleSize.Height - X_AXIS_LABEL_SPACING;
			return new CrossRect(left, top, chartDrawAreaWidth, height);
		}

		private static void DrawYAxis(ICrossCanvas canvas, CrossRect yAxisDrawAreaRect)
		{
			canvas.DrawLine(yAxisDrawAreaRect.TopLeft, yAxisDrawAreaRect.BottomLeft, CrossPen.Create(Colors.ChartLineColor, 1.0));
		}

		/// <summary>
		/// Labels arrive with the maximum first, so lastAlignTopRect holds the maximum's
		/// top-aligned rectangle, and later labels overlapping it lose their text but keep their
		/// tick line.
		/// </summary>
		private void DrawYAxisTicksAndLabels(ICrossCanvas canvas, CrossRect yAxisLabelDrawAreaRect, CrossRect chartDrawAreaRect)
		{
			CrossRect? lastAlignTopRect = null;

			foreach (BarChartYAxisLabel label in CalculateYAxisLabels())
			{
				CrossRect labelRect = CreateYAxisLabelRect(label.Value, yAxisLabelDrawAreaRect, label.AlignTop);

				if (label.DrawTickLine)
				{
					// Either way the line passes through the value's y position: a top-aligned
					// label starts there, a centred label is centred on it.
					double tickLineYPos = label.AlignTop ? labelRect.Top : labelRect.Center.Y;
					canvas.DrawHairline(new CrossPoint(chartDrawAreaRect.Left, tickLineYPos), new CrossPoint(chartDrawAreaRect.Right, tickLineYPos), Colors.ChartTickLineColor);
				}

				if (lastAlignTopRect == null || !labelRect.Intersects(lastAlignTopRect.Value))
				{
					canvas.DrawText(ChartData.FormatValue((decimal)label.Value), labelRect, ValueFont, Colors.ChartDarkTextColor, CrossTextHorizontalAlignment.Right, CrossTextVerticalAlignment.Top, CrossTextOptions.WordWrap);
				}

				if (label.AlignTop)
				{
					lastAlignTopRect = labelRect;
				}
			}
		}

		/// <summary>
		/// Maps a value to a y position against _maxItemValue: with area height 200, maximum 50 and
		/// value 25 the value sits 100 above the bottom. A zero value or zero maximum sits on the
		/// bottom edge; centred labels then move up by half a label height.
		/// </summary>
		private CrossRect CreateYAxisLabelRect(double value, CrossRect drawAreaRect, bool alignTop)
		{
			double left = drawAreaRect.BottomLeft.X;
			double height = MaximumValueLabelRectangleSize.Height;
			double top = value == 0 || _maxItemValue == 0 ? drawAreaRect.BottomLeft.Y : drawAreaRect.BottomLeft.Y - value * drawAreaRect.Height / _maxItemValue;

			if (!alignTop)
			{
				top -= height / 2;
			}

			return CreateRectangleForTextDrawing(left, top, drawAreaRect.Width, height);
		}

		/// <summary>
		/// The column starts at the drawing area's left edge and shares its top with the chart
		/// area, so label positions match bar heights.
		/// </summary>
		private CrossRect CalculateYAxisLabelDrawAreaRect(double chartDrawAreaHeight)
		{
			double width = _maxItemValueWidth;
			CrossSize size = new CrossSize(width, chartDrawAreaHeight);
			return new CrossRect(new CrossPoint(ChartDrawingAreaRect.Left, ChartDrawingAreaRect.Top + _dataLabelHeight.GetValueOrDefault()), size);
		}

		/// <summary>
		/// AlignTop holds only for a nonzero maximum label, so that label hangs below the top line
		/// instead of rising above it; a zero value never draws a tick line.
		/// </summary>
		private readonly struct BarChartYAxisLabel
		{
			private readonly bool _isOnTick;
			private readonly bool _isMaxValue;

			public double Value { get; }

			public bool AlignTop => Value != 0 && _isMaxValue;

			public bool DrawTickLine => Value != 0 && _isOnTick;

			public BarChartYAxisLabel(double value, bool isOnTick, bool isMaxValue)
			{
				_isOnTick = isOnTick;
				_isMaxValue = isMaxValue;
				Value = value;
			}
		}

		/// <summary>
		/// Yields the maximum first, with a tick line only when it is a multiple of the step, then
		/// 0, step, 2 × step and so on, strictly below the maximum. A zero step comes only from a
		/// zero maximum and yields a single zero label.
		/// </summary>
		private IEnumerable<BarChartYAxisLabel> CalculateYAxisLabels()
		{
			double scale = CalculateScale(_maxItemValue);

			if (scale == 0)
			{
				yield return new BarChartYAxisLabel(0, isOnTick: true, isMaxValue: true);
				yield break;
			}

			yield return new BarChartYAxisLabel(_maxItemValue, _maxItemValue % scale == 0, isMaxValue: true);

			for (int i = 0; i * scale < _maxItemValue; i++)
			{
				yield return new BarChartYAxisLabel(i * scale, isOnTick: true, isMaxValue: false);
			}
		}

		/// <summary>
		/// Maxima below eight get fractional steps and larger ones get steps rounded to their
		/// leading digit; digitOffset counts the decimal places added by the small-number
		/// recursion.
		/// </summary>
		private double CalculateScale(double maxItemValue, int digitOffset = 1)
		{
			if (maxItemValue == 0)
			{
				return 0;
			}

			if (maxItemValue < SPLIT_NUMBER)
			{
				return CalculateScaleForSmallNumber(maxItemValue, digitOffset);
			}

			return CalculateScaleForBigNumber(maxItemValue, digitOffset);
		}

		private double CalculateScaleForSmallNumber(double maxItemValue, int digitOffset)
		{
			// Values below 0.1 are multiplied by ten with one more decimal place: a maximum of
			// 0.05 is handled as 0.5 at the second decimal place and yields a step of 0.05.
			if (maxItemValue < 0.1)
			{
				return CalculateScale(maxItemValue * 10, digitOffset + 1);
			}

			double orderOfMagnitude = Math.Pow(10, digitOffset - 1);
			double scale = 0.5 / orderOfMagnitude;

			// Starts at half a unit of the current decimal place and doubles until at most eight
			// steps fit: for a maximum of 5 the step goes from 0.5 to 1.
			while (maxItemValue / orderOfMagnitude / scale > SPLIT_NUMBER)
			{
				scale *= 2;
			}

			return scale;
		}

		private double CalculateScaleForBigNumber(double maxItemValue, int digitOffset)
		{
			// For a maximum of 100: an eighth is 12.5, Math.Round gives 12 (banker's rounding),
			// its two characters give a place of 10, so the step starts at round(1.25) × 10 = 10.
			double orderOfMagnitudeScale = maxItemValue / SPLIT_NUMBER;
			int digits = Math.Round(orderOfMagnitudeScale).ToString(CultureInfo.CurrentCulture).Length;
			double orderOfMagnitude = Math.Pow(10, Math.Max(1, digits) - digitOffset);
			double scale = Math.Round(orderOfMagnitudeScale / orderOfMagnitude) * orderOfMagnitude;

			// Doubling keeps maximum / step at eight or less; for 100 the step becomes 20, giving
			// labels 0 to 80 plus 100.
			while (maxItemValue / scale > SPLIT_NUMBER)
			{
				scale *= 2;
			}

			return scale;
		}
	}
}

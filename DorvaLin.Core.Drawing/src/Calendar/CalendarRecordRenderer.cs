/*
 * Draws one calendar appointment inside a day column as a header strip and a translucent body.
 * Render casts the record, builds its rectangle from its left and width fractions of DayWidth plus
 * the column offset, and writes the drawn X back into the record. It then picks one of three
 * layouts: a time-range header with a caption body, a caption header with an empty body, or a body
 * alone. For a body with icons, DrawBodyContent compares icon size with the free width and height
 * to choose among three icon and text layouts. Pixel sizes are converted once in the constructor,
 * and DayWidth scales every record, so it is set before Render.
 */
using System;
using System.Globalization;
using System.Linq;
using NGraphics;
using Color = NGraphics.Color;
using Colors = DorvaLin.Core.Base.Resource.Colors;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.Drawing.Common;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Drawing.Calendar
{
	public sealed class CalendarRecordRenderer : ICalendarRecordRenderer
	{
		/// <summary>
		/// Culture used by FormatTime for the short times shown in the header.
		/// </summary>
		private readonly CultureInfo _formatCulture;

		/// <summary>
		/// These sizes are in drawing pixels. They are assigned in SetupSizes rather than the
		/// constructor body, so they cannot be readonly.
		/// </summary>
		private double _padding;
		private double _headerHeight;
		private double _recordRightPadding;
		private double _lineHeight;
		private Color _bodyTextColor;
		private Color _headerTextColor;

		private readonly RendererUtil _rendererUtil;
		/// <summary>
		/// One font is shared by header and body text.
		/// </summary>
		private readonly CrossFont _textFont = CrossFont.Create(Dimensions.CalendarFontSize, CrossFontStyle.Regular);
		private double _iconSize;

		/// <summary>
		/// Width of one day column in pixels. Each record's LeftPercentage and WidthPercentage are
		/// multiplied by it.
		/// </summary>
		public double DayWidth { get; set; }

		public CalendarRecordRenderer(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, CultureInfo formatCulture)
		{
			_formatCulture = formatCulture;
			_rendererUtil = new RendererUtil();

			SetupSizes(deviceDependentSizeCalculator);
			SetupColors();
		}

		private void SetupSizes(IDeviceDependentSizeCalculator deviceDependentSizeCalculator)
		{
			_padding = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarTextPadding);
			_headerHeight = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarAppointmentHeaderMinimumHeight);
			_iconSize = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarIconSize);
			_recordRightPadding = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarAppointmentRightPadding);
			_lineHeight = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarLineHeight);
		}

		private void SetupColors()
		{
			_bodyTextColor = Colors.CalendarItemBodyTextColor.ToNGraphicsColor();
			_headerTextColor = Colors.CalendarItemHeaderTextColor.ToNGraphicsColor();
		}

		public void Render(INGraphicsCanvas canvas, DrawableRecordBase drawableRecord, double xOffset)
		{
			// The cast fails for any DrawableRecordBase that is not a CalendarDrawableRecord.
			var drawableCalendarRecord = (CalendarDrawableRecord) drawableRecord;

			var calendarRecordRectangle = CreateCalendarRecordRectangle(drawableCalendarRecord, xOffset);
			// A record with no positive width is not drawn. For example, 0.1 × DayWidth 50 = 5,
			// minus a right padding of 6, gives −1.
			if (calendarRecordRectangle.Width <= 0)
			{
				return;
			}

			// Stores the drawn left edge, truncated to int, back on the record, keeping its Y.
			drawableCalendarRecord.TopPosition = new CrossPoint((int) calendarRecordRectangle.X, drawableRecord.TopPosition.Y);

			if (drawableCalendarRecord.NeedsHeader)
			{
				var remainingHeight = calendarRecordRectangle.Height - _headerHeight;
				var canFitText = remainingHeight >= _lineHeight + 2 * _padding;

				if (remainingHeight > 0 && canFitText)
				{
					RenderFullCalendarRecord(canvas, drawableCalendarRecord, calendarRecordRectangle);
				}
				else
				{
					RenderCalendarRecordWithoutBodyContent(canvas, drawableCalendarRecord, calendarRecordRectangle);
				}
			}
			else
			{
				// Without a header the body is still placed _headerHeight below the record top,
				// because CreateBodyRectangle always applies that offset.
				var description = drawableCalendarRecord.Caption ?? string.Empty;
				DrawBody(canvas, description, drawableCalendarRecord, calendarRecordRectangle, true);
			}
		}

		private void RenderFullCalendarRecord(INGraphicsCanvas canvas,
			CalendarDrawableRecord drawableRecord,
			Rect calendarRecordRectangle)
		{
			var start = drawableRecord.DisplayedStart;
			var end = drawableRecord.DisplayedEnd;

			// The header shows the displayed start and end, e.g. "9:00 AM – 10:30 AM" under en-US.
			var headerText = FormatTime(start) + " – " + FormatTime(end);

			DrawHeader(canvas, headerText, drawableRecord, calendarRecordRectangle);

			var description = drawableRecord.Caption ?? string.Empty;
			DrawBody(canvas, description, drawableRecord, calendarRecordRectangle);
		}

		private string FormatTime(DateTime time)
		{
			// "t" is the culture's standard short-time pattern.
			return time.ToString("t", _formatCulture);
		}

		private void RenderCalendarRecordWithoutBodyContent(INGraphicsCanvas canvas,
			DrawableRecordBase drawableCalendarRecord,
			Rect calendarRecordRectangle)
		{
			// In this layout the caption takes the header's place instead of the time range.
			var description = drawableCalendarRecord.Caption ?? string.Empty;
			DrawHeader(canvas, description, drawableCalendarRecord, calendarRecordRectangle);

			// With no height left below the header, no body is painted.
			if (_headerHeight >= calendarRecordRectangle.Height)
			{
				return;
			}

			DrawBodyWithoutContent(canvas, drawableCalendarRecord, calendarRecordRectangle);
		}

		private void DrawHeader(INGraphicsCanvas canvas,
			string caption,
			DrawableRecordBase drawableCalendarRecord,
			Rect calendarRecordRectangle)
		{
			// The header is always _headerHeight tall, whatever the record height.
			var headerRectangle = CreateHeaderRectangle(calendarRecordRectangle);

			var headerColor = drawableCalendarRecord.Colors.HeaderColor.ToNGraphicsColor();

			canvas.FillRectangle(headerRectangle, headerColor);

			// Text is skipped when the padding on both sides would leave no width.
			if (headerRectangle.Width <= 2 * _padding)
			{
				return;
			}

			var headerContentRectangleRectangle = CreateContentRectangle(headerRectangle);
			// The content rectangle inset Y and Height by the padding. These two lines undo that,
			// so the text is centred over the full header height while keeping only the horizontal
			// inset.
			headerContentRectangleRectangle.Y -= _padding;
			headerContentRectangleRectangle.Height += 2 * _padding;

			// CrossTextOptions.None is passed explicitly instead of the interface default NoClip.
			canvas.DrawText(caption,
				headerContentRectangleRectangle,
				_textFont, _headerTextColor,
				CrossTextHorizontalAlignment.Left,
				CrossTextVerticalAlignment.Middle,
				CrossTextOptions.None);
		}

		private void DrawBody(INGraphicsCanvas canvas,
			string description,
			DrawableRecordBase drawableCalendarRecord,
			Rect calendarRecordRectangle,
			bool hasContent = true)
		{
			var bodyRectangle = CreateBodyRectangle(calendarRecordRectangle);

			// The body uses the record's body colour at 90% opacity.
			var bodyColor = drawableCalendarRecord.Colors.BodyColor.ToNGraphicsColor().WithAlpha(0.9);

			canvas.FillRectangle(bodyRectangle, bodyColor);

			// When hasContent is false, only the background is painted.
			if (!hasContent) return;
			DrawBodyContent(canvas, description, drawableCalendarRecord, bodyRectangle);
		}

		private void DrawBodyWithoutContent(INGraphicsCanvas canvas,
			DrawableRecordBase drawableCalendarRecord,
			Rect calendarRecordRectangle)
		{
			DrawBody(canvas, string.Empty, drawableCalendarRecord, calendarRecordRectangle, false);
		}

		private void DrawBodyContent(INGraphicsCanvas canvas,
			string description,
			DrawableRecordBase drawableCalendarRecord,
			Rect bodyRectangle)
		{
			// Nothing is drawn when no width remains inside the padding.
			if (bodyRectangle.Width <= 2 * _padding)
			{
				return;
			}

			var bodyContentRectangle = CreateContentRectangle(bodyRectangle);

			// With no icons the description fills the whole content area.
			if (!drawableCalendarRecord.RequiredIconNameList.Any())
			{
				canvas.DrawText(description,
					bodyContentRectangle,
					_textFont,
					_bodyTextColor,
					CrossTextHorizontalAlignment.Left,
					CrossTextVerticalAlignment.Top);

				return;
			}

			var bodyContentHeight = bodyContentRectangle.Height;
			var bodyContentWidth = bodyContentRectangle.Width;

			// An icon slot narrower than a quarter of the content width allows an icon column.
			// With icon 16 and padding 4, the slot is 24: a width of 120 gives 0.2, so a column; a
			// width of 80 gives 0.3, so a row.
			if ((_iconSize + 2 * _padding) / bodyContentWidth < 0.25)
			{
				// Height a vertical stack needs: the first icon counts as one line and each
				// further icon adds icon plus padding. Three icons give 16 + 20 × 2 = 56.
				var vectorIconHeight = _lineHeight + (_iconSize + _padding) * (drawableCalendarRecord.RequiredIconNameList.Count - 1);

				if (bodyContentHeight < vectorIconHeight)
				{
					DrawIconAndTextInSingleLine(canvas, description, drawableCalendarRecord, bodyContentRectangle);
				}
				else
				{
					DrawIconInColumnAndTextOnTheRight(canvas, description, drawableCalendarRecord, bodyContentRectangle);
				}

				return;
			}

			// A row of icons with text below needs the icon height, one text line and three
			// paddings: 16 + 16 + 12 = 44.
			var minimumHeight = _iconSize + _lineHeight + 3 * _padding;

			if (bodyContentHeight < minimumHeight)
			{
				DrawIconAndTextInSingleLine(canvas, description, drawableCalendarRecord, bodyContentRectangle);
			}
			else
			{
				DrawIconInRowAndTextBelow(canvas, description, drawableCalendarRecord, bodyContentRectangle);
			}
		}

		private void DrawIconInColumnAndTextOnTheRight(INGraphicsCanvas canvas,
			string description,
			DrawableRecordBase drawableCalendarRecord,
			Rect bodyContentRectangle)
		{
			var textRectangle = _rendererUtil.CreateDeepCopyOfRectangle(bodyContentRectangle);

			// Icons are stacked downward from the content's top-left, and the text starts one icon
			// and one padding to the right.
			DrawIcons(canvas, drawableCalendarRecord, bodyContentRectangle, false);

			textRectangle.X += _padding + _iconSize;
			textRectangle.Width -= _padding + _iconSize;

			canvas.DrawText(description,
				textRectangle,
				_textFont,
				_bodyTextColor,
				CrossTextHorizontalAlignment.Left,
				CrossTextVerticalAlignment.Top);
		}

		private void DrawIconInRowAndTextBelow(INGraphicsCanvas canvas,
			string description,
			DrawableRecordBase drawableCalendarRecord,
			Rect bodyContentRectangle)
		{
			var textRectangle = _rendererUtil.CreateDeepCopyOfRectangle(bodyContentRectangle);

			// Each icon takes its size plus padding, plus one trailing padding. Three icons give
			// 20 × 3 + 4 = 64.
			var iconsWidth = (_iconSize + _padding) * drawableCalendarRecord.RequiredIconNameList.Count + _padding;

			// If the row does not fit, the icons are dropped and only text is drawn.
			if (textRectangle.Width < iconsWidth)
			{
				canvas.DrawText(description,
					textRectangle,
					_textFont,
					_bodyTextColor,
					CrossTextHorizontalAlignment.Left,
					CrossTextVerticalAlignment.Top);
				return;
			}

			DrawIcons(canvas, drawableCalendarRecord, bodyContentRectangle, true);

			// The text is pushed down by one line height to sit under the icon row.
			textRectangle.Y += _lineHeight;
			textRectangle.Height -= _lineHeight;

			canvas.DrawText(description,
				textRectangle,
				_textFont,
				_bodyTextColor,
				CrossTextHorizontalAlignment.Left,
				CrossTextVerticalAlignment.Top);
		}

		private void DrawIconAndTextInSingleLine(INGraphicsCanvas canvas,
			string description,
			DrawableRecordBase drawableCalendarRecord,
			Rect bodyContentRectangle)
		{
			// Same row width as in DrawIconInRowAndTextBelow. If it does not fit, the text is
			// drawn without icons.
			var iconsWidth = (_iconSize + _padding) * drawableCalendarRecord.RequiredIconNameList.Count + _padding;

			if (bodyContentRectangle.Width < iconsWidth)
			{
				canvas.DrawText(description,
					bodyContentRectangle,
					_textFont,
					_bodyTextColor,
					CrossTextHorizontalAlignment.Left,
					CrossTextVerticalAlignment.Top);
				return;
			}

			DrawIcons(canvas, drawableCalendarRecord, bodyContentRectangle, true);

			var textRectangle = _rendererUtil.CreateDeepCopyOfRectangle(bodyContentRectangle);
			// The text starts right after the icon row, on the same line.
			textRectangle.X += iconsWidth;
			textRectangle.Width -= iconsWidth;

			canvas.DrawText(description,
				textRectangle,
				_textFont,
				_bodyTextColor,
				CrossTextHorizontalAlignment.Left,
				CrossTextVerticalAlignment.Top);
		}

		private void DrawIcons(INGraphicsCanvas canvas,
			DrawableRecordBase drawableCalendarRecord,
			Rect bodyContentRectangle,
			bool horizontal)
		{
			var currentX = bodyContentRectangle.X;
			var currentY = bodyContentRectangle.Y;
			foreach (var iconName in drawableCalendarRecord.RequiredIconNameList)
			{
				// Each icon name in the record is looked up in CalendarIconCache.CachedImages.
				var iconImage = CalendarIconCache.CachedImages[iconName];

				canvas.DrawImage(iconImage,
					currentX,
					currentY,
					_iconSize,
					_iconSize);

				// Icons step by icon size plus padding, either along the row or down the column.
				if (horizontal)
				{
					currentX += _padding + _iconSize;
				}
				else
				{
					currentY += _padding + _iconSize;
				}
			}
		}

		private Rect CreateCalendarRecordRectangle(DrawableRecordBase drawableCalendarRecord, double xOffset)
		{
			// Example: xOffset 200, LeftPercentage 0.5 and DayWidth 100 give x = 250. A
			// WidthPercentage of 0.5 gives width 50 minus the right padding.
			var x = xOffset + drawableCalendarRecord.LeftPercentage * (DayWidth);
			var y = drawableCalendarRecord.TopPosition.Y;
			var width = drawableCalendarRecord.WidthPercentage * (DayWidth) - _recordRightPadding;
			var height = drawableCalendarRecord.Height;

			return new Rect(x, y, width, height);
		}

		private Rect CreateHeaderRectangle(Rect calendarRecordRectangle)
		{
			return new Rect(calendarRecordRectangle.X,
				calendarRecordRectangle.Y,
				calendarRecordRectangle.Width,
				_headerHeight);
		}

		private Rect CreateBodyRectangle(Rect calendarRecordRectangle)
		{
			// The body is the record rectangle with the header height removed from its top.
			var bodyRectangle = _rendererUtil.CreateDeepCopyOfRectangle(calendarRecordRectangle);

			bodyRectangle.Y += _headerHeight;
			bodyRectangle.Height -= _headerHeight;

			return bodyRectangle;
		}

		private Rect CreateContentRectangle(Rect containerRectangle)
		{
			// Insets a rectangle by _padding on all four sides, so width and height each shrink by
			// twice the padding.
			var x = containerRectangle.X + _padding;
			var y = containerRectangle.Y + _padding;
			var width = containerRectangle.Width - 2 * _padding;
			var height = containerRectangle.Height - 2 * _padding;

			return new Rect(x, y, width, height);
		}
	}
}

/*
 * Draws the top band of a multi-day calendar view and maps taps on it back to records or dates.
 * The band holds a week-number cell in the time column, a row of day captions (the current day
 * gets a "today" label with an underline instead), and all-day records laid out on a grid of rows
 * and day columns below. Render paints in a fixed order so later layers cover earlier ones. Height
 * grows with the highest Row index in ItemsSource. Drawing and the two hit-test methods share the
 * same row height, column width and time-column offset.
 */
namespace DorvaLin.Core.Drawing.Calendar
{
using System;
using System.Globalization;
using System.Linq;
using Base;
using Base.Interface;
using Base.Resource;
using Base.Resource.Strings;
using Common;
using DSL.ViewModel.Widget.Calendar.Model.Container;
using Framework.Common.Drawing;
using Interface;
using NGraphics;
using Color = NGraphics.Color;
using Colors = Base.Resource.Colors;
using Point = NGraphics.Point;
using Rect = NGraphics.Rect;

public sealed class CalendarHeaderRenderer : AbstractCalendarRenderer
{
    /// <summary>
    /// Recomputed on every read because it depends on the current ItemsSource; Render reads it
    /// three times.
    /// </summary>
    public double Height => CalculateHeight();
    /// <summary>
    /// .NET custom format: abbreviated weekday, two-digit day of month, abbreviated month name,
    /// formatted with _formatCulture.
    /// </summary>
    private const string DAY_HEADER_DATE_FORMAT_STRING = "ddd dd. MMM";

    /// <summary>
    /// Pitch of one all-day row in drawing pixels; a drawn record is this minus
    /// _recordBottomPadding, which leaves a gap between stacked rows.
    /// </summary>
    private readonly double _recordHeight;
    private readonly double _recordBottomPadding;
    /// <summary>
    /// Shared by the week label, day captions, today label and record captions.
    /// </summary>
    private readonly CrossFont _font = CrossFont.Create(Dimensions.CalendarFontSize, CrossFontStyle.Regular);

    private readonly double _timeColumnWidth;
    private readonly Color _fontColor;
    private readonly double _fontSize;
    private readonly double _padding;
    private readonly double _border;
    private readonly RendererUtil _rendererUtil;
    private readonly double _iconSize;
    private readonly double _dayHeaderHeight;
    private readonly Color _todayIndicatorLineColor;
    private readonly double _todayIndicatorLineWidth;
    private readonly CultureInfo _formatCulture;

    /// <summary>
    /// Each dimension is converted once from points to drawing pixels, so all later layout
    /// arithmetic is in pixels.
    /// </summary>
    public CalendarHeaderRenderer(IDeviceDependentSizeCalculator deviceDependentSizeCalculator, CultureInfo formatCulture) : base(deviceDependentSizeCalculator)
    {
        _recordHeight = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarAllDayAppointmentMinimumHeight);
        _recordBottomPadding = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarAllDayAppointmentBottomPadding);
        _timeColumnWidth = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarTimeColumnWidth);
        _fontSize = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarFontSize);
        _padding = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarAllDayTextPadding);
        _border = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarBorderWidth);

        _rendererUtil = new RendererUtil();

        _fontColor = Colors.CalendarAllDayAppointmentTextColor.ToNGraphicsColor();
        _todayIndicatorLineColor = Colors.CalendarTodayIndicatorLineColor.ToNGraphicsColor();
        _todayIndicatorLineWidth = DeviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarTodayIndicatorLineWidth);

        _iconSize = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarIconSize);
        _dayHeaderHeight = deviceDependentSizeCalculator.ConvertPointsToDrawingPixels(Dimensions.CalendarDateHeaderHeight);

        _formatCulture = formatCulture;
    }

    /// <summary>
    /// Returns the all-day record under a tap, or null for a tap in the header, in the time column,
    /// below the last row, or when there are no items. The row index is floor(y / _recordHeight)
    /// after removing the header: with a 40 px header and 25 px rows, y = 95 becomes 55 and then
    /// row 2. Records are grouped by Row and the group at that index is searched.
    /// </summary>
    public override DrawableRecordBase GetRecordFromPosition(double xPosition, double yPosition)
    {
        yPosition -= _dayHeaderHeight;
        var adjustedXPosition = xPosition - TimeColumnWidth;
        if (ItemsSource == null || adjustedXPosition <= 0 || yPosition < 0)
        {
            return null;
        }

        int rowNumber = (int)(yPosition / _recordHeight);

        var rows = ItemsSource.GroupBy(item => item.Row).ToList();
        if (rowNumber >= rows.Count)
        {
            return null;
        }

        // Day column is floor(adjustedX / ColumnWidth). A record matches when its span
        // Column..Column+ColumnSpan-1 contains that column, so Column 1 with ColumnSpan 3 covers
        // days 1, 2 and 3.
        int clickedDay = (int)(adjustedXPosition / ColumnWidth);

        return rows[rowNumber].Where(appointment =>
                    appointment.Column <= clickedDay
                    && appointment.Column + appointment.ColumnSpan - 1 >= clickedDay)
            .FirstOrDefault();
    }

    /// <summary>
    /// Uses the same offsets as GetRecordFromPosition but needs no records. It returns SelectedDate
    /// plus the clicked column index in days, keeping SelectedDate's time of day. There is no upper
    /// bound on y here.
    /// </summary>
    public override DateTime? GetTimeFromClickedPosition(double xPosition, double yPosition)
    {
        yPosition -= _dayHeaderHeight;
        var adjustedXPosition = xPosition - TimeColumnWidth;
        if (adjustedXPosition <= 0 || yPosition < 0)
        {
            return null;
        }

        var clickedDay = (int)(adjustedXPosition / ColumnWidth);
        return SelectedDate.AddDays(clickedDay);
    }

    /// <summary>
    /// Borders and overlay go first so records paint over them; day headers go last.
    /// </summary>
    public override void Render(INGraphicsCanvas canvas)
    {
        DisplayDayBorders(canvas, Height, _dayHeaderHeight);
        DrawHighlightedBackgroundOverlay(canvas, Height, _dayHeaderHeight);
        DisplayHorizontalBorder(canvas, Height);
        DisplayRecords(canvas);
        DisplayDayHeaders(canvas);
    }

    /// <summary>
    /// The line under the day headers is always drawn. The bottom line at height - 1 appears only
    /// when records exist; without records, Height instead includes one extra pixel.
    /// </summary>
    private void DisplayHorizontalBorder(INGraphicsCanvas canvas, double height)
    {
        PaintHorizontalLine(canvas, _dayHeaderHeight);

        if (HasAllDayRecords())
        {
            PaintHorizontalLine(canvas, height - 1);
        }
    }

    private void DisplayRecords(INGraphicsCanvas canvas)
    {
        foreach (DrawableRecordBase drawableRecord in ItemsSource)
        {
            DrawAllDayRecord(canvas, drawableRecord);
        }
    }

    private void DisplayDayHeaders(INGraphicsCanvas canvas)
    {
        Rect daysHeaderRectangle = CreateDaysHeaderRectangle();
        Rect todayLabelRectangle = CreateTodayLabelRectangle();

        DrawWeekNumberLabel(canvas, todayLabelRectangle);

        // The column whose date equals today, ignoring time of day, gets the today label and
        // underline in place of a date caption.
        for (int day = 0; day < NumberOfDisplayedDays; day++)
        {
            if (SelectedDate.AddDays(day).Date == DateTime.Today.Date)
            {
                DrawTodayLabel(canvas, todayLabelRectangle, day);
                DrawTodayLine(canvas, todayLabelRectangle, day);
            }
            else
            {
                DrawDayHeader(canvas, daysHeaderRectangle, day);
            }
        }
    }

    /// <summary>
    /// The week number follows the current thread culture's week rule and first day of week, not
    /// _formatCulture. The cell sits inside the time column, left of the day columns.
    /// </summary>
    private void DrawWeekNumberLabel(INGraphicsCanvas canvas, Rect daysHeaderRectangle)
    {
        var monthCellRectangle = CreateMonthCellRectangle(daysHeaderRectangle);
        var format = DateTimeFormatInfo.CurrentInfo;
        var week = format.Calendar.GetWeekOfYear(SelectedDate, format.CalendarWeekRule, format.FirstDayOfWeek);
        var label = $@"{Strings.CurrentWeek} {week}";
        DrawCenterAlignedText(canvas, label, monthCellRectangle, _font);
    }

    private void DrawTodayLabel(INGraphicsCanvas canvas, Rect todayLabelRectangle, int numberOfDay)
    {
        var contentRectangle = CreateTodayLabelContentRectangle(todayLabelRectangle, numberOfDay);
        DrawCenterAlignedText(canvas, Strings.Today, contentRectangle, _font);
    }

    private void DrawTodayLine(INGraphicsCanvas canvas, Rect todayLabelRectangle, int numberOfDay)
    {
        // The line runs across the whole day column along the bottom edge of the header area.
        var x1 = todayLabelRectangle.X + numberOfDay * ColumnWidth;
        var y1 = todayLabelRectangle.Y + todayLabelRectangle.Height;
        var x2 = x1 + ColumnWidth;
        var y2 = y1;

        Point start = new Point(x1, y1);
        Point end = new Point(x2, y2);
        
        canvas.DrawLine(start, end, _todayIndicatorLineColor, _todayIndicatorLineWidth);
    }

    private void DrawDayHeader(INGraphicsCanvas canvas, Rect daysHeaderRectangle, int numberOfDay)
    {
        Rect headerRectangle = CreateDayHeaderRectangle(daysHeaderRectangle, numberOfDay);
        string caption = SelectedDate.AddDays(numberOfDay).ToString(DAY_HEADER_DATE_FORMAT_STRING, _formatCulture);
        DrawCenterAlignedText(canvas, caption, headerRectangle, _font);
    }

    /// <summary>
    /// Text is top-aligned in the rectangle, and NoClip lets a long caption draw past its edges.
    /// </summary>
    private void DrawCenterAlignedText(INGraphicsCanvas canvas, string caption, Rect containerRectangle, CrossFont drawFont)
    {
        canvas.DrawText(
            caption,
            containerRectangle,
            drawFont,
            LabelTextColor,
            CrossTextHorizontalAlignment.Center,
            CrossTextVerticalAlignment.Top,
            CrossTextOptions.NoClip
        );
    }

    private void DrawAllDayRecord(INGraphicsCanvas canvas, DrawableRecordBase drawableRecord)
    {
        Rect recordRectangle = CreateRecordRectangle(drawableRecord);
        // Record body colour at 90 % opacity.
        Color fillColor = drawableRecord.Colors.BodyColor.ToNGraphicsColor().WithAlpha(0.9);
        canvas.FillRectangle(recordRectangle, fillColor);

        Rect contentRectangle = CreateContentRectangle(recordRectangle);
        // The text area starts as a copy of the content area and is then narrowed from the left
        // when icons are drawn.
        Rect textRectangle = _rendererUtil.CreateDeepCopyOfRectangle(contentRectangle);

        if (drawableRecord.RequiredIconNameList.Any())
        {
            var imageWidth = GetRequiredWidthForIcons(drawableRecord.RequiredIconNameList.Count);
            // Icons are all-or-nothing: if the full row does not fit, none are drawn and the
            // caption keeps the full width. For example, two 16 px icons with 4 px padding need 36
            // px of width and 16 px of height.
            bool hasEnoughSpaceForIcons = contentRectangle.Width >= imageWidth && contentRectangle.Height >= _iconSize;
            if (hasEnoughSpaceForIcons)
            {
                DrawIcons(canvas, drawableRecord, contentRectangle);
                textRectangle.X += imageWidth + _padding;
                textRectangle.Width -= imageWidth + _padding;
            }
        }

        // A null caption is drawn as empty text; longer captions are ellipsized to the remaining
        // width.
        string caption = drawableRecord.Caption ?? string.Empty;

        canvas.DrawText(
            caption,
            textRectangle,
            _font,
            _fontColor,
            CrossTextHorizontalAlignment.Left,
            CrossTextVerticalAlignment.Middle,
            CrossTextOptions.Ellipsize
        );
    }

    private void DrawIcons(INGraphicsCanvas canvas, DrawableRecordBase drawableRecord, Rect contentRectangle)
    {
        var numberOfIcons = drawableRecord.RequiredIconNameList.Count;

        var imageX = contentRectangle.X;
        // Each icon's bottom edge sits _fontSize below the content top; when _iconSize exceeds
        // _fontSize, icons start above the content area.
        var imageY = contentRectangle.Y + _fontSize - _iconSize;

        for (int index = 0; index < numberOfIcons; index++)
        {
            var iconName = drawableRecord.RequiredIconNameList[index];
            // The indexer throws KeyNotFoundException for a name that CalendarIconCache.LoadImages
            // has not stored, so every listed icon name must already be cached.
            var iconInCache = CalendarIconCache.CachedImages[iconName];

            canvas.DrawImage(iconInCache, imageX, imageY, _iconSize, _iconSize);
            imageX += _padding + _iconSize;
        }
    }

    /// <summary>
    /// Padded on both sides within the time column and vertically within the header height.
    /// </summary>
    private Rect CreateMonthCellRectangle(Rect daysHeaderRectangle)
    {
        var x = _padding;
        var y = daysHeaderRectangle.Y + _padding;
        var width = _timeColumnWidth - 2 * _padding;
        var height = daysHeaderRectangle.Height - 2 * _padding;
        return new Rect(x, y, width, height);
    }

    private Rect CreateDaysHeaderRectangle()
    {
        double x = _timeColumnWidth;
        double width = CalendarWidth - _timeColumnWidth;
        double height = _dayHeaderHeight;
        return new Rect(x, 0, width, height);
    }

    private Rect CreateTodayLabelRectangle()
    {
        double x = _timeColumnWidth;
        double width = CalendarWidth - _timeColumnWidth;
        double height = _dayHeaderHeight;
        return new Rect(x, 0, width, height);
    }

    /// <summary>
    /// Shares its geometry with CreateDayHeaderRectangle, so the today label sits exactly where
    /// that day's date caption would be.
    /// </summary>
    private Rect CreateTodayLabelContentRectangle(Rect outerTodayLabelRectangle, int numberOfDay)
    {
        double x = outerTodayLabelRectangle.X + numberOfDay * ColumnWidth + _padding;
        double y = outerTodayLabelRectangle.Y + _padding;
        double width = ColumnWidth - 2 * _padding;
        double height = outerTodayLabelRectangle.Height - 2 * _padding;
        return new Rect(x, y, width, height);
    }

    private Rect CreateDayHeaderRectangle(Rect daysHeaderRectangle, int numberOfDay)
    {
        double x = daysHeaderRectangle.X + numberOfDay * ColumnWidth + _padding;
        double y = daysHeaderRectangle.Y + _padding;
        double width = ColumnWidth - 2 * _padding;
        double height = daysHeaderRectangle.Height - 2 * _padding;
        return new Rect(x, y, width, height);
    }

    private Rect CreateRecordRectangle(DrawableRecordBase drawableRecord)
    {
        double x = CalculateXPosition(drawableRecord);
        double y = CalculateYPosition(drawableRecord);
        double width = CalculateWidth(drawableRecord);
        // The bottom padding is subtracted so vertically adjacent records do not touch.
        double height = _recordHeight - _recordBottomPadding;
        return new Rect(x, y, width, height);
    }

    private Rect CreateContentRectangle(Rect appointmentRectangle)
    {
        var x = appointmentRectangle.X + _padding;
        var y = appointmentRectangle.Y + _padding;
        var width = appointmentRectangle.Width - 2 * _padding;
        var height = appointmentRectangle.Height - 2 * _padding;
        return new Rect(x, y, width, height);
    }

    private double GetRequiredWidthForIcons(int imageCount)
    {
        // n icons plus n - 1 gaps: three 16 px icons with 4 px padding need 3·16 + 2·4 = 56 px.
        return (imageCount * _iconSize) + (imageCount - 1) * _padding;
    }

    private double CalculateYPosition(DrawableRecordBase drawableRecord)
    {
        // Row 0 starts directly under the day headers.
        return _dayHeaderHeight + (drawableRecord.Row * _recordHeight);
    }

    private double CalculateWidth(DrawableRecordBase drawableRecord)
    {
        // Subtracting the border width keeps the column border visible between horizontally
        // adjacent records.
        return (drawableRecord.ColumnSpan * ColumnWidth) - _border;
    }

    private double CalculateXPosition(DrawableRecordBase drawableRecord)
    {
        // Day columns start to the right of the time column.
        return (drawableRecord.Column * ColumnWidth) + _timeColumnWidth;
    }

    private double CalculateHeight()
    {
        // Header height, plus the all-day section, plus one pixel when there are no records.
        return _dayHeaderHeight + CalculateAllDaySectionHeight() + CalculateBorderCompensationHeight();
    }

    private double CalculateAllDaySectionHeight()
    {
        if (!HasAllDayRecords())
        {
            return 0;
        }

        var maxRows = ItemsSource.Max(item => item.Row);
        var requiredHeight = _recordHeight * (maxRows + 1);
        // With any records, the section is at least one header height tall. With a 40 px header
        // and 25 px rows, a highest Row of 0 gives 25, raised to 40; a highest Row of 2 gives 75.
        return requiredHeight < _dayHeaderHeight ? _dayHeaderHeight : requiredHeight;
    }

    private double CalculateBorderCompensationHeight()
    {
        if (HasAllDayRecords())
        {
            return 0;
        }

        return 1;
    }

    private bool HasAllDayRecords()
    {
        // True when ItemsSource holds at least one record. It drives the bottom border, the
        // section height and the one-pixel compensation.
        return ItemsSource.Any();
    }

    /// <summary>
    /// The ItemsSource reference is cleared before base disposal.
    /// </summary>
    public override void Dispose()
    {
        ItemsSource = null;
        base.Dispose();
    }
}
}

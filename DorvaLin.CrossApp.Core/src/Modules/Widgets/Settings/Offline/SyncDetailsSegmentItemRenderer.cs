/*
 * Lays out and paints a vertical list of sync sets, each shown as a colored square with its name
 * beside it and its status line underneath. Measure rebuilds a cached list of items whose
 * rectangles are absolute, starting from the given position. Draw then only replays that cache, so
 * Sets must be assigned and Measure called before Draw shows anything.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
  public class SyncDetailsSegmentItemRenderer : ISyncDetailsRenderableView
  {
    private const int COLOR_SQUARE_SIZE = 12;
    private const int PADDING_SQUARE_TEXT = 8;
    private const int TEXT_SIZE_ITEM_NAME = 18;
    private const int TEXT_SIZE_ITEM_STATUS = 14;
    private const int SPACE_BETWEEN_ITEMS = 8;
    private const int TEXT_VERTICAL_CORRECTION_OFFSET = 6;

    public IReadOnlyList<SyncSetInfo> Sets { get; set; }

    /// <summary>
    /// Filled by Measure and read by Draw. Each entry holds precomputed rectangles and texts for
    /// one set.
    /// </summary>
    private readonly List<SegmentItem> _segmentItems = new List<SegmentItem>();

    private class SegmentItem
    {
      public Color Color { get; set; }
      public CrossRect SquareRect { get; set; }
      public CrossRect NameRect { get; set; }
      public string NameText { get; set; }
      public CrossRect StatusRect { get; set; }
      public string StatusText { get; set; }
    }

    public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossPoint position, double contentWidth)
    {
      // Clearing first keeps repeated Measure calls from stacking stale items on top of new ones.
      _segmentItems.Clear();
      var yOffset = position.Y;
      foreach (var set in Sets)
      {
        var segmentItem = new SegmentItem
        {
          Color = set.Color,
          NameText = set.Name,
          StatusText = set.Status
        };
        var squareSize = new CrossSize(COLOR_SQUARE_SIZE, COLOR_SQUARE_SIZE);
        segmentItem.SquareRect = new CrossRect(new CrossPoint(position.X, yOffset), squareSize);

        // Text may use the width left after the square and its gap, e.g. a contentWidth of 200
        // gives 200 - 8 - 12 = 180.
        var maxTextWidth = contentWidth - PADDING_SQUARE_TEXT - COLOR_SQUARE_SIZE;
        var nameTextSize = measuringCanvas.MeasureText(set.Name, CrossFont.Create(TEXT_SIZE_ITEM_NAME), maxTextWidth);
        // The name starts 8 to the right of the square and 6 above the square's top.
        var namePosition = new CrossPoint(segmentItem.SquareRect.Right + PADDING_SQUARE_TEXT,
          segmentItem.SquareRect.Top - TEXT_VERTICAL_CORRECTION_OFFSET);
        segmentItem.NameRect = new CrossRect(namePosition, nameTextSize);

        var statusTextSize = measuringCanvas.MeasureText(set.Status, CrossFont.Create(TEXT_SIZE_ITEM_STATUS),
          maxTextWidth);
        // The status line starts directly under the measured name rectangle, at the same x as the
        // name.
        var statusPosition = new CrossPoint(segmentItem.SquareRect.Right + PADDING_SQUARE_TEXT,
          segmentItem.NameRect.Bottom);
        segmentItem.StatusRect = new CrossRect(statusPosition, statusTextSize);

        // Only the two text heights plus the 8 gap move the offset, not the 12-pixel square. For
        // example, a name 22 high and a status 17 high advance it by 47.
        yOffset += segmentItem.NameRect.Height + segmentItem.StatusRect.Height + SPACE_BETWEEN_ITEMS;

        _segmentItems.Add(segmentItem);
      }

      // The height includes the 8 gap after the last item. An empty Sets gives a height of 0.
      return new CrossSize(contentWidth, yOffset - position.Y);
    }

    public void Draw(ICrossCanvas canvas)
    {
      foreach (var segmentItem in _segmentItems)
      {
        // A clear pen means the square is drawn as a solid fill in the set's color.
        canvas.DrawRectangle(segmentItem.SquareRect, CrossPen.Clear, CrossBrush.CreateSolid(segmentItem.Color), 4);
        canvas.DrawText(segmentItem.NameText, segmentItem.NameRect, CrossFont.Create(TEXT_SIZE_ITEM_NAME),
                Colors.SyncSummaryNameTextColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top,
                CrossTextOptions.None);
        canvas.DrawText(segmentItem.StatusText, segmentItem.StatusRect, CrossFont.Create(TEXT_SIZE_ITEM_STATUS),
          Colors.SyncSummaryStatusTextColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top,
                CrossTextOptions.None);
      }
    }
  }
}
